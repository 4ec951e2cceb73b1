/*
 * Plays sent, received and notification sounds for an activity, each followed by a vibration,
 * unless the settings turn sounds off. The constructor loads all three clips into one SoundPool on
 * the notification stream and points the activity's volume keys at that stream; each play is
 * scaled by that stream's current volume.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;

using Flamingo.Common.Settings;

namespace Flamingo.Droid.Platform
{
	public class MessageSoundEffect 
	{
		#region PRivate Members
		
		AppSettings _settings;
		readonly Activity _context;
		SoundPool _soundPool;
		const int MAX_NUMBER_STREAMS = 10;
		int sentMessageSoundId, receivedMessageSoundId, notificationSoundId;

		#endregion

		#region Constructor

		public MessageSoundEffect (Activity context, AppSettings settings)
		{
			_context = context;
			_settings = settings;

			this.Init();
		}
		#endregion

		#region Public Methods

		void Init()
		{
			// The hardware volume keys now adjust the notification stream, the same stream these
			// sounds play on.
			_context.VolumeControlStream = Android.Media.Stream.Notification;
			// At most 10 sounds can play at once; the last argument is the sample-rate quality, 0
			// being the default.
			_soundPool = new SoundPool(MAX_NUMBER_STREAMS, Android.Media.Stream.Notification, 0);

			// SoundPool.Load returns an id at once and decodes in the background, so a play
			// requested before decoding finishes may be silent.
			sentMessageSoundId = _soundPool.Load(_context, Resource.Raw.outgoingmessageping, 1);
			receivedMessageSoundId = _soundPool.Load(_context, Resource.Raw.langpingsound, 1);
			notificationSoundId = _soundPool.Load(_context, Resource.Raw.inappmessagealert, 1);
		}

		public void PlaySentMessageSound()
		{
			PlaySound (sentMessageSoundId);
		}

		public void PlayReceivedMessageSound()
		{
			PlaySound (receivedMessageSoundId);
		}

		public void PlayNotificationSound()
		{
			PlaySound (notificationSoundId);
		}

		void PlaySound(int soundId)
		{
			// When sounds are off, the vibration is skipped as well.
			if (!_settings.CanPlaySounds)
				return;

			var vibrate = (Vibrator)_context.GetSystemService (Context.VibratorService);
			
			AudioManager manager = (AudioManager)_context.GetSystemService(Context.AudioService);
			float actualVolume = manager.GetStreamVolume(Android.Media.Stream.Notification);
			float maxVolume = manager.GetStreamMaxVolume(Android.Media.Stream.Notification);
			// For example, level 5 of a maximum of 7 gives about 0.71, which is applied to both
			// the left and right channels.
			float volume = actualVolume / maxVolume;

			// Priority 1, loop 0 so the clip plays once, and rate 1 for normal speed.
			_soundPool.Play(soundId, volume, volume, 1, 0, 1f);

			// The vibration lasts 500 milliseconds and starts just after the sound.
			vibrate.Vibrate (500);
		}

		#endregion

	}
}
