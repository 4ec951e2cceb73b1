using System.Collections.Generic;

namespace Flamingo.Common.Notifications
{
    /// <summary>
    /// Shows local notifications for incoming messages and can cancel all of them.
    /// </summary>
    public interface ILocalNotificationProvider
    {
        /// <summary>
        /// One call covers every phone that has sent an incoming message.
        /// </summary>
        void PresentIncomingMessageNotification(List<string> incomingPhones);

        /// <summary>
        /// Cancels all the local notifications
        /// </summary>
        void CancelAllLocalNotifications();
    }
}
