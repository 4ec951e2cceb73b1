/*
 * Registers this receiver for GCM registration, message and retry broadcasts and for boot
 * completion, accepting only senders that hold the C2DM send permission. The generic base forwards
 * the work to GcmService, and SENDER_IDS is what GcmService hands to its base constructor.
 */
using Android.App;
using Android.Content;

namespace Flamingo.Droid.Notifications
{
	[BroadcastReceiver (Permission = "com.google.android.c2dm.permission.SEND")]
	[IntentFilter (new [] { Android.Content.Intent.ActionBootCompleted })]
	[IntentFilter (new [] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new [] { "@PACKAGE_NAME@" })]
	[IntentFilter (new [] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new [] { "@PACKAGE_NAME@" })]
	[IntentFilter (new [] { "com.google.android.gcm.intent.RETRY" }, Categories = new [] { "@PACKAGE_NAME@" })]
	public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
	{
		//IMPORTANT: Change this to your own Sender ID!
		public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
	}
}
