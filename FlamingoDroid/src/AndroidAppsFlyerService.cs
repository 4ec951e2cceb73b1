/*
 * Bridges the AppsFlyer Android SDK to IAppsFlyerService. The constructor sets the key and
 * registers this object as the conversion listener, and the SDK later delivers install data to
 * OnInstallConversionDataLoaded, which stores it in _info. Until that happens, GetInstallationInfo
 * returns null and InstallationInfoIsReady is false, so callers should check readiness first.
 */
using System.Collections.Generic;
using Android.Content;
using Com.Appsflyer;
using Flamingo.Common.Analytics;

namespace Flamingo.Droid
{
	/// <summary>
	/// Install attribution arrives once through the SDK's conversion listener.
	/// </summary>
	public class AndroidAppsFlyerService : Java.Lang.Object, IAppsFlyerService, IAppsFlyerConversionListener
	{
		readonly Context _context;
		InstallationInfo _info;

		public AndroidAppsFlyerService (Context context)
		{
			_context = context;
			AppsFlyerLib.SetAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyerLib.RegisterConversionListener (context, this);
		}

		public string AppsFlyerUid
		{
			// Asks the SDK on every read; nothing is cached.
			get { return AppsFlyerLib.GetAppsFlyerUID (_context); }
		}

		public InstallationInfo GetInstallationInfo ()
		{
			return _info;
		}

		public bool InstallationInfoIsReady ()
		{
			return _info != null;
		}

		public void TrackAppLaunch ()
		{
			AppsFlyerLib.SendTracking (_context);
		}

		public void OnInstallConversionDataLoaded (IDictionary<string, string> data)
		{
			// A missing key gives null rather than throwing; for example, no "campaign" entry
			// leaves Campaign null.
			System.Func<string, string> v = key => data.TryGetValue (key, out var s) ? s : null;
			// A later callback replaces the stored info whole.
			_info = new InstallationInfo {
				AfStatus = v ("af_status"), AfMessage = v ("af_message"), MediaSource = v ("media_source"), Campaign = v ("campaign"),
				ClickId = v ("click_id"), AfSiteid = v ("af_siteid"), AfSub1 = v ("af_sub1"), AfSub2 = v ("af_sub2"), AfSub3 = v ("af_sub3"),
				AfSub4 = v ("af_sub4"), AfSub5 = v ("af_sub5"), ClickTime = v ("click_time"), InstallTime = v ("install_time"),
				Agency = v ("agency"), IsFb = v ("is_fb"), Adgroup = v ("adgroup"), AdgroupId = v ("adgroup_id"),
				CampaignId = v ("campaign_id"), Adset = v ("adset"), AdsetId = v ("adset_id"), AdId = v ("ad_id")
			};
		}

		/// <summary>
		/// The failure is only logged; _info stays null, so InstallationInfoIsReady keeps returning
		/// false.
		/// </summary>
		public void OnInstallConversionFailure (string error)
		{
			FlamingoApp.LogDebug ("AndroidAppsFlyerService", "OnInstallConversionFailure", error);
		}

		public void OnAppOpenAttribution (IDictionary<string, string> data)
		{
		}

		public void OnAttributionFailure (string error)
		{
		}
	}
}
