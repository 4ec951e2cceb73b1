/*
 * Values start at zero in declaration order, so reordering members changes their numeric values.
 */
namespace Flamingo.Common.Systems
{
    /// <summary>
    /// Типы нотификаций
    /// </summary>
    public enum NotificationType
    {
        NewConnection,
        NewIncomingPing,
        NewIncomingMessage,
        NewExpiredInterest
    }
}
