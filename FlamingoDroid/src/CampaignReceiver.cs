/*
 * Receives the Play Store install-referrer broadcast, URL-decodes its referrer extra and stores
 * the result in the app settings' InstallReferrer. Each step is logged, and any exception thrown
 * inside the try block is caught and only logged.
 */
using Android.App;
using Android.Content;
using Flamingo.Common.Settings;

namespace Flamingo.Droid
{
	[BroadcastReceiver(Exported=true), IntentFilter(new[] {"com.android.vending.INSTALL_REFERRER"})]
	public class CampaignReceiver : BroadcastReceiver
	{
		private const string TAG = "CampaignReceiver";

        public override void OnReceive (Context context, Intent intent)
		{
			FlamingoApp.LogDebug(TAG, "OnReceive", "START");
			try
			{
				// A broadcast with a null Action throws here, and that exception ends in the catch
				// below rather than leaving the receiver.
				if (intent != null && intent.Action.Equals("com.android.vending.INSTALL_REFERRER"))
				{
					FlamingoApp.LogDebug(TAG, "OnReceive", "try intent.GetStringExtra(referrer)");
					string raw_referrer = intent.GetStringExtra("referrer");
					// A missing or empty referrer leaves any InstallReferrer saved earlier
					// unchanged.
					if (!string.IsNullOrEmpty(raw_referrer))
					{
						FlamingoApp.LogDebug(TAG, "OnReceive", "Raw referrer: " + raw_referrer + ";");
						var referrer = Java.Net.URLDecoder.Decode(raw_referrer, "UTF-8");
						FlamingoApp.LogDebug(TAG, "OnReceive", "Referrer: " + referrer + ";");
						FlamingoApp.Bootstrapper.Resolve<AppSettings>().InstallReferrer = referrer;
					}
				}
			}
			catch (System.Exception exception)
			{
				FlamingoApp.LogDebug(TAG, "OnReceive", "Unhandled exception:\r\n" + exception.Message);
			}
			FlamingoApp.LogDebug(TAG, "OnReceive", "END");
		}
        
	}
}
