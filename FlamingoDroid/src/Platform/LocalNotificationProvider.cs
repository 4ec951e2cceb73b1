/*
 * Shows an in-app banner and plays a sound when new messages arrive. It does neither while the app
 * is in the background, or when every incoming phone belongs to the contact whose chat is open.
 * The constructor sets up the shared alert centre with a three-second display time.
 */
using Android.App;
using Flamingo.Common.Notifications;
using Xamarin.Controls;

namespace Flamingo.Droid.Platform
{
    public class LocalNotificationProvider : ILocalNotificationProvider
    {
        private readonly Activity _context;

        public LocalNotificationProvider(Activity context)
        {
            _context = context;

            AlertCenter.Default.Init(_context.ApplicationContext);
            AlertCenter.Default.TimeToClose = new System.TimeSpan(0, 0, 3);
        }

        public void PresentIncomingMessageNotification(System.Collections.Generic.List<string> incomingPhones)
        {
            if (Foreground.Instance.IsBackground)
                return;

            if (ChatScreen.Contact != null)
            {
                var hasOtherPhone = false;
                foreach (var phone in incomingPhones)
                {
                    // Becomes true as soon as any phone differs from the open chat's E.164 number;
                    // an empty list leaves it false and suppresses the alert.
                    hasOtherPhone = hasOtherPhone || phone != ChatScreen.Contact.Phone.E164;
                }
                if (!hasOtherPhone)
                    return;
            }

            AlertCenter.Default.PostMessage(
                string.Empty,
                _context.GetString(Resource.String.notification_newmessage),
                Resource.Drawable.AlertCenterFront,
                null
                );

            FlamingoApp.Bootstrapper.Resolve<MessageSoundEffect>().PlayNotificationSound();
        }

        public void CancelAllLocalNotifications()
        {

        }
    }
}
