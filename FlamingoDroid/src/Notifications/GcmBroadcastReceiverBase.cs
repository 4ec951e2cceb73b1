using Android.Content;

namespace Flamingo.Droid.Notifications
{
	/// <summary>
	/// Hands every GCM broadcast to the service, which handles it off the UI thread.
	/// </summary>
	public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase
	{
		public override void OnReceive (Context context, Intent intent)
		{
			intent.SetClass (context, typeof (TService));
			context.StartService (intent);
		}
	}
}
