/*
 * Supplies the Android implementations of the shared services. PlatformInitialize registers
 * factories that build each one over the activity, several of them pulling AppSettings or
 * AuthFacade from the container. Initialize runs the base setup and then starts the resolved
 * MessageQueue.
 */
using Android.App;
using Flamingo.Common;
using Flamingo.Common.Analytics.GoogleAnalytics;
using Flamingo.Common.Contacts;
using Flamingo.Common.Device;
using Flamingo.Common.Facades;
using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Notifications;
using Flamingo.Common.Settings;
using Flamingo.Data.DL;
using Flamingo.Droid.Analytics;
using Flamingo.Droid.Platform;
using Funq;

namespace Flamingo.Droid
{
	/// <summary>
	/// The Android registrations, all made over the activity that starts the app.
	/// </summary>
	public class AndroidBootstrapper : Bootstrapper
	{
		readonly Activity _context;

		public AndroidBootstrapper (Activity context)
		{
			_context = context;
		}

		protected override void PlatformInitialize (Container container)
		{
			container.Register<IKeyValueStorage> (c => new KeyValueStorageAndroid (_context));
			container.Register<IDeviceInfo> (c => new DeviceInfoAndroid (_context));
			// Resolving FlamingoDB takes a connection from SQLiteAndroid and hands it to the
			// database.
			container.Register (c => new FlamingoDB (new SQLiteAndroid (_context).GetConnection ()));
			container.Register<IContactsProvider> (c => new ContactsProviderAndroid (_context));
			// AuthFacade is resolved inside the factory, so it must be registered before
			// RequestFacade is first resolved.
			container.Register<RequestFacade> (c => new RequestFacadeAndroid (c.Resolve<AuthFacade> (), _context));
			container.Register<IAnalyticsService> (c => new GoogleAnalyticsService (_context, "YOUR_GA_TRACKING_ID"));
			container.Register<ILocalNotificationProvider> (c => new LocalNotificationProvider (_context));
			container.Register (c => new MessageSoundEffect (_context, c.Resolve<AppSettings> ()));
			// Built over AppSettings, where MessagesSystem stores the private key.
			container.Register<MessageEncryptionProvider> (c => new MessageEncryptionProviderAndroid (c.Resolve<AppSettings> ()));
		}

		public override void Initialize ()
		{
			base.Initialize ();
			// This runs after base.Initialize, so the queue starts only once the base setup is
			// done.
			Resolve<MessageQueue> ().Start ();
		}
	}
}
