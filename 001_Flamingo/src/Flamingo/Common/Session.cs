using Flamingo.Common.Settings;

namespace Flamingo.Common
{
    /// <summary>
    /// Keeps the session id and balance in memory, writing every change through to AppSettings so
    /// they survive a restart.
    /// </summary>
    public class Session : ISession
    {
        private readonly AppSettings _setting;

        private string _session;

        public Session(AppSettings setting)
        {
            _setting = setting;
            // Only the session id is loaded from settings here; Balance stays 0 until it is set.
            _session = setting.SessionId;
        }

        public string SessionId
        {
            get
            {
                return _session;
            }
            set
            {
                // Writes settings and the field in one assignment, so the two never differ after a
                // set.
                _setting.SessionId = _session = value;
            }
        }


        private long _balance;

        public long Balance
        {
            get
            {
                return _balance;
            }
            set
            {
                _setting.Balance = _balance = value;
            }
        }
    }
}
