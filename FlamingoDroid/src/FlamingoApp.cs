using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Flamingo.Common;
using Flamingo.Common.Facades;
using Flamingo.Common.Services.Push;
using Flamingo.Common.Settings;
using Flamingo.Common.Utils;
using Flamingo.Data.DAL;

namespace Flamingo.Droid
{
	/// <summary>
	/// The app's process-wide state: one bootstrapper, set up by the first screen that starts.
	/// </summary>
	public static class FlamingoApp
	{
		public static Bootstrapper Bootstrapper { get; private set; }

		public static Activity CurrentActivity { get; set; }

		public static void Initialize (Activity activity)
		{
			if (Bootstrapper != null)
				return;
			ThreadUtils.InitWithCurrentThreadAsUIThread ();
			activity.Application.RegisterActivityLifecycleCallbacks (Foreground.Instance);
			var bootstrapper = new AndroidBootstrapper (activity);
			bootstrapper.Initialize ();
			Bootstrapper = bootstrapper;
		}

		public static void LogDebug (string tag, string method, string message = null)
		{
			Log.Debug (tag, message == null ? method : method + ": " + message);
		}

		/// <summary>
		/// The unregister runs in the background with the install id read first; the local ids and
		/// data are cleared at once and the tutorial starts a new task.
		/// </summary>
		public static void Uninstall ()
		{
			var settings = Bootstrapper.Resolve<AppSettings> ();
			var installId = settings.InstallId;
			if (!string.IsNullOrEmpty (installId)) {
				Task.Run (async () => {
					try {
						await Bootstrapper.Resolve<AuthFacade> ().Uninstall (installId, CancellationToken.None);
					} catch (Exception ex) {
						LogDebug ("FlamingoApp", "Uninstall", ex.Message);
					}
				});
			}
			settings.InstallId = null;
			settings.Phone = null;
			settings.PrivateCryptographicKey = null;
			Bootstrapper.Resolve<Session> ().SessionId = null;
			Bootstrapper.Resolve<DataProvider> ().DeleteAccount ();

			var context = CurrentActivity ?? Application.Context;
			var intent = new Intent (context, typeof (TutorialScreen));
			intent.SetFlags (ActivityFlags.NewTask | ActivityFlags.ClearTask);
			context.StartActivity (intent);
		}

		/// <summary>
		/// The session is read inside the request, so a retry after a re-login sends the new one.
		/// </summary>
		public static async Task RegisterForRemoteNotifications ()
		{
			var settings = Bootstrapper.Resolve<AppSettings> ();
			var session = Bootstrapper.Resolve<Session> ();
			var pushService = Bootstrapper.Resolve<PushService> ();
			try {
				await Bootstrapper.Resolve<RequestFacade> ().Execute (
					() => pushService.RegisterForPushNotifications (settings.DeviceToken, session.SessionId, PushService.AndroidPlatform),
					CancellationToken.None);
			} catch (OperationCanceledException) {
			}
		}
	}
}
