/*
 * Starts the app from a splash activity: it records a launch event, initializes the app, clears
 * notifications, then routes on whether a session id is stored. With no session it opens the
 * tutorial; otherwise Run may start key generation, reloads cached contacts, refreshes contact
 * metadata in the background, opens the main tabbed screen and registers for push messages.
 * OnResume registers crash reporting with automatic upload.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Flamingo.Common.Settings;
using Flamingo.Droid.Notifications;
using Android.Content.PM;
using Flamingo.Common.Systems;
using HockeyApp;
using System.Diagnostics;
using Flamingo.Common.Utils;
using System.Threading;

namespace Flamingo.Droid
{
	using System;
	using Android.OS;
	using Android.Util;
	using global::Android.App;
    using Android.Content;

	/// <summary>
	/// NoHistory keeps this activity off the back stack, so pressing back on the next screen does
	/// not return here.
	/// </summary>
	[Activity(Name = "flamingo.Droid.LauncherScreen", Label = "@string/app_name", MainLauncher = true, NoHistory = true, Theme = "@style/Theme.Flamingo.Splash", ScreenOrientation = ScreenOrientation.Portrait)]
	public class LauncherScreen : Activity
	{
		private AndroidAppsFlyerService _tracker;

		protected override async void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			try
			{
				_tracker = new AndroidAppsFlyerService(this);
				_tracker.TrackAppLaunch();

				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();

				// Runs before every Bootstrapper.Resolve call below.
				FlamingoApp.Initialize(this);

				// clear all notifications
				var notifier = GetSystemService(Context.NotificationService) as NotificationManager;
				if (notifier != null)
				{
					notifier.CancelAll();
				}

				var appSettings = FlamingoApp.Bootstrapper.Resolve<AppSettings>();
				// A null or empty session id sends the user to the tutorial.
				if (string.IsNullOrEmpty(appSettings.SessionId))
				{
					ShowTutorial();
				}
				else
				{
					Run();
				}

				FlamingoApp.LogDebug("LauncherScreen", "OnCreate", "Loading Time = " + stopwatch.Elapsed);
				stopwatch.Stop();
			}
			catch (Exception ex)
			{
				// Startup exceptions are only logged, and then neither screen is opened.
				FlamingoApp.LogDebug("LauncherScreen", "OnCreate", ex.ToString());
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			CrashManager.Register(this, "YOUR_HOCKEYAPP_APP_ID", new AutosendCrashManagerListener());
		}

		class AutosendCrashManagerListener : CrashManagerListener
		{
			public override Boolean IgnoreDefaultHandler()
			{
				return true;
			}

			public override Boolean ShouldAutoUploadCrashes()
			{
				return true;
			}
		}

		private void ShowTutorial()
		{
			StartActivity(typeof (TutorialScreen));
		}

		void Run()
		{
			if (string.IsNullOrEmpty(FlamingoApp.Bootstrapper.Resolve<AppSettings>().PrivateCryptographicKey))
			{
				// Key pair generation is started on the thread pool and not awaited, so the main
				// screen opens without waiting for it.
				Task.Run(() => FlamingoApp.Bootstrapper.Resolve<MessagesSystem>().CreateCryptographicKeyPair(System.Threading.CancellationToken.None));
			}

			var hascached = FlamingoApp.Bootstrapper.Resolve<RelationshipSystem>().ReloadCachedContacts();
			Task.Run(async () =>
			{
				// With cached contacts loaded, the metadata refresh waits 2000 ms; without them it
				// starts at once.
				if (hascached)
				{
					await Task.Delay(2000);
				}

                try
                {
					await FlamingoApp.Bootstrapper.Resolve<RelationshipSystem>().UpdateContactsMetaInfo();
                }
                catch (OperationCanceledException) { }
			});

			StartActivity(typeof(MainTabbedScreen));

			RegisterForRemoteNotifications();
		}

		private async void RegisterForRemoteNotifications()
		{
			GcmClient.CheckDevice(this);
			GcmClient.CheckManifest(this);

			var appSettings = FlamingoApp.Bootstrapper.Resolve<AppSettings>();
			// Without a stored device token, GCM registration is started; with one, FlamingoApp's
			// registration is awaited instead.
			if (string.IsNullOrEmpty(appSettings.DeviceToken))
			{
				GcmClient.Register(this, GcmBroadcastReceiver.SENDER_IDS);
			}
			else
			{
				await FlamingoApp.RegisterForRemoteNotifications();
			}
		}
	}
}
