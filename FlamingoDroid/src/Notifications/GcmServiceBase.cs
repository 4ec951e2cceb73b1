/*
 * An IntentService that dispatches GCM intents by their action. Registration results go to
 * OnRegistered, OnUnRegistered or OnError, and received messages go to OnMessage. A retry intent
 * registers again with the sender ids given to the constructor. Intents with any other action are
 * ignored.
 */
using Android.App;
using Android.Content;

namespace Flamingo.Droid.Notifications
{
	/// <summary>
	/// Turns the GCM intents into calls: a registration id or an error, a message, or a retry that
	/// registers again.
	/// </summary>
	public abstract class GcmServiceBase : IntentService
	{
		readonly string[] _senderIds;

		protected GcmServiceBase (params string[] senderIds) : base ("GcmIntentService")
		{
			_senderIds = senderIds;
		}

		protected override void OnHandleIntent (Intent intent)
		{
			switch (intent.Action) {
			case "com.google.android.c2dm.intent.REGISTRATION":
				var registrationId = intent.GetStringExtra ("registration_id");
				var unregistered = intent.GetStringExtra ("unregistered");
				var error = intent.GetStringExtra ("error");
				// registration_id is checked before unregistered, and both before error. Only
				// SERVICE_NOT_AVAILABLE counts as recoverable, and it reaches OnError only when
				// OnRecoverableError returns false, which the default never does.
				if (registrationId != null)
					OnRegistered (this, registrationId);
				else if (unregistered != null)
					OnUnRegistered (this, unregistered);
				else if (error != "SERVICE_NOT_AVAILABLE" || !OnRecoverableError (this, error))
					OnError (this, error);
				break;
			case "com.google.android.c2dm.intent.RECEIVE":
				OnMessage (this, intent);
				break;
			case "com.google.android.gcm.intent.RETRY":
				GcmClient.Register (this, _senderIds);
				break;
			}
		}

		protected abstract void OnRegistered (Context context, string registrationId);

		protected abstract void OnUnRegistered (Context context, string registrationId);

		protected abstract void OnMessage (Context context, Intent intent);

		protected abstract void OnError (Context context, string errorId);

		protected virtual bool OnRecoverableError (Context context, string errorId)
		{
			return true;
		}
	}
}
