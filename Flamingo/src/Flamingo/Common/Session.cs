/*
 * Keeps the session id and balance in memory and writes every change through to AppSettings. The
 * constructor seeds both values from what settings already hold.
 */
using Flamingo.Common.Settings;

namespace Flamingo.Common
{
    public class Session : ISession
    {
        private readonly AppSettings _setting;

        private string _session;

        public Session(AppSettings setting)
        {
            _setting = setting;
            // Both values are loaded from settings here.
            _session = setting.SessionId;
            _balance = setting.Balance;
        }

        public string SessionId
        {
            get
            {
                return _session;
            }
            set
            {
                // Sets the field first, then persists the same value to settings.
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
