/*
 * Static helpers for GCM through the Google services framework package. CheckDevice and
 * CheckManifest throw InvalidOperationException when that package or a required permission is
 * missing. Register asks that package's registration service for an id for the given senders.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Flamingo.Droid.Notifications
{
	/// <summary>
	/// Registration with GCM goes through the Google services framework; its answer arrives as a
	/// REGISTRATION broadcast to GcmBroadcastReceiver.
	/// </summary>
	public static class GcmClient
	{
		const string GsfPackage = "com.google.android.gsf";

		public static void CheckDevice (Context context)
		{
			try {
				// Only the package's presence matters; its absence surfaces as
				// NameNotFoundException and is rethrown as InvalidOperationException.
				context.PackageManager.GetPackageInfo (GsfPackage, 0);
			} catch (PackageManager.NameNotFoundException) {
				throw new InvalidOperationException ("Device does not have package " + GsfPackage);
			}
		}

		public static void CheckManifest (Context context)
		{
			// The Permissions flag is what makes Android fill RequestedPermissions.
			var permissions = context.PackageManager.GetPackageInfo (context.PackageName, PackageInfoFlags.Permissions).RequestedPermissions;
			foreach (var permission in new [] { "com.google.android.c2dm.permission.RECEIVE", context.PackageName + ".permission.C2D_MESSAGE" }) {
				if (!permissions.Contains (permission))
					throw new InvalidOperationException ("Application does not define permission " + permission);
			}
		}

		public static void Register (Context context, params string[] senderIds)
		{
			var intent = new Intent ("com.google.android.c2dm.intent.REGISTER");
			intent.SetPackage (GsfPackage);
			intent.PutExtra ("app", PendingIntent.GetBroadcast (context, 0, new Intent (), 0));
			// Sender ids are joined with commas, e.g. "a" and "b" become "a,b".
			intent.PutExtra ("sender", string.Join (",", senderIds));
			context.StartService (intent);
		}
	}
}
