namespace Flamingo.Common.Systems
{
    /// <summary>
    /// Registered by the Bootstrapper; no job calls it yet.
    /// </summary>
    public class NotificationSystem
    {
    }
}
