namespace Flamingo.Common.Systems
{
    /// <summary>
    /// Registered by the Bootstrapper; nothing calls it yet.
    /// </summary>
    public class NotificationSystem
    {
    }
}
