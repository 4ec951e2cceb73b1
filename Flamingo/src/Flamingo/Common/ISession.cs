using Flamingo.Common.Settings;

namespace Flamingo.Common
{

    /// <summary>
    /// Read-only view of the current session, with values backed by AppSettings.
    /// </summary>
    public interface ISession
    {

        /// <summary>Gets the session id.</summary>
        /// <value><see cref="AppSettings.SessionId"/></value>
        string SessionId { get; }

        /// <summary>
        /// Gets the balance.
        /// </summary>
        /// <value><see cref="AppSettings.Balance"/></value>
        long Balance { get; }
    }
}
