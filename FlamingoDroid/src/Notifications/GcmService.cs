/*
 * Handles GCM callbacks. On registration the id is saved as the device token and the app registers
 * for remote notifications. On a message it logs an analytics event chosen by notification type,
 * posts a messages reload to the main thread, and shows a system notification while the app is in
 * the background; if any of that throws, the notification is shown anyway. Unregistration and
 * errors are only logged.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Util;

using Flamingo.Common.Settings;
using Flamingo.Common.Systems;
using Flamingo.Common.Analytics.GoogleAnalytics;

namespace Flamingo.Droid.Notifications
{
	[Service]
	public class GcmService : GcmServiceBase
	{
		const string TAG = "Flamingo.Droid.Notifications.GcmService";

		#region Public Constructor

		/// <summary>
		/// The sender ids come from GcmBroadcastReceiver, so the receiver and this service share
		/// one list.
		/// </summary>
		public GcmService(): base(GcmBroadcastReceiver.SENDER_IDS) 
		{
		}

		#endregion

		#region GCM Service Methods

		async protected override void OnRegistered (Context context, string registrationId)
		{
			Log.Verbose (TAG, "GCM Registered: " + registrationId);

			var settings = FlamingoApp.Bootstrapper.Resolve<AppSettings>();
			settings.DeviceToken = registrationId;
			await FlamingoApp.RegisterForRemoteNotifications ();
		}

		protected override void OnUnRegistered (Context context, string registrationId)
		{
			Log.Verbose (TAG, "GCM Unregistered: " + registrationId);
		}

		async protected override void OnMessage (Context context, Intent intent)
		{
			Log.Verbose (TAG, "GCM Message Received!");

			// A message that has no extras is dropped, with no reload and no notification.
			if (intent != null && intent.Extras != null) {
				var title = intent.Extras.GetString ("title");
				// The message text arrives URL-encoded; a missing message string decodes as empty.
				var message = Java.Net.URLDecoder.Decode (intent.Extras.GetString ("message") ?? "", "UTF-8");

				var notificationType = intent.Extras.GetString("notificationType");
				bool errorHandled = false;

				try {
					// A missing or unknown notificationType logs no analytics event, but the
					// reload and the notification still follow.
					if (notificationType == "newMessage")
						FlamingoApp.Bootstrapper.Resolve<IAnalyticsService> ().LogEvent ("Messages", "Received");
					else if (notificationType == "newInterest")
						FlamingoApp.Bootstrapper.Resolve<IAnalyticsService> ().LogEvent ("Pings", "Incoming Ping");
					else if (notificationType == "newConnection")
						FlamingoApp.Bootstrapper.Resolve<IAnalyticsService> ().LogEvent ("Pings", "Connected");

					// Post queues LoadMessages on the app's main-thread context and returns at
					// once, so an exception raised inside LoadMessages does not reach the catch
					// below.
					Android.App.Application.SynchronizationContext.Post(s => FlamingoApp.Bootstrapper.Resolve<MessagesSystem>().LoadMessages(), null);

					// While the app is in the foreground, no system notification is raised; the
					// reloaded messages are left to update the open screens.
					if (Foreground.Instance.IsBackground)
						CreateNotification (title, message);
				} catch (System.Exception ex) {
					Log.Verbose (TAG, "Exception: " + ex);
					// With this flag set, the notification below is raised even in the foreground.
					// If CreateNotification itself threw, it is attempted a second time.
					errorHandled = true;
				}

				//for whatever reason the push wasn't processed properly, still notify the user
				//just dont call LoadMessages()
				if (errorHandled)
					CreateNotification (title, message);
			}
		}

		protected override bool OnRecoverableError (Context context, string errorId)
		{
			Log.Verbose (TAG, "Recoverable Error: " + errorId);
			// Whether to retry is left to the base implementation; this override only adds the log
			// line.
			return base.OnRecoverableError (context, errorId);
		}

		protected override void OnError (Context context, string errorId)
		{
			Log.Verbose (TAG, "GCM Error: " + errorId);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds a sound-playing, auto-cancelling notification whose tap opens LauncherScreen, and
		/// posts it.
		/// </summary>
		void CreateNotification (string title, string desc) 
		{
			NotificationManager manager = GetSystemService (NotificationService) as NotificationManager;
			
			Intent pushIntent = new Intent (this, typeof(LauncherScreen));
			// The main action and launcher category make the tap look like a launch from the home
			// screen.
			pushIntent.SetAction (Android.Content.Intent.ActionMain);
			pushIntent.AddCategory (Android.Content.Intent.CategoryLauncher);
			
			Notification notification = new Notification (Resource.Drawable.gcm_action_logo, title);
			notification.Icon = Resource.Drawable.gcm_action_logo;
			// The sound is addressed as an android.resource URI built from the package name and
			// the raw resource id.
			notification.Sound = Uri.Parse ("android.resource://" + PackageName + "/" + Resource.Raw.inappmessagealert);
			// AutoCancel removes the notification once the user taps it.
			notification.Flags = NotificationFlags.AutoCancel;
			notification.SetLatestEventInfo (this,
			                                 title, 
			                                 desc,
			                                 PendingIntent.GetActivity (this, 0, pushIntent, 0));
			
			// Every notification uses id 2, so a new one replaces the one still showing instead of
			// stacking.
			manager.Notify (2, notification);
		}

		#endregion

	}
}
