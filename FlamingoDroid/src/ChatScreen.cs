/*
 * Shows a chat with the contact held in the static Contact field. OnCreate copies that contact,
 * binds an adapter over _messages and subscribes to MessagesSystem updates. Each update moves the
 * contact's stored incoming messages into the list, and plays the receive sound when any arrived.
 * A half-second timer posts Redraw to the UI thread, which drops the lines the adapter reported as
 * expired. Sent text goes out through the encrypted send call and is appended locally as an
 * outgoing line. OnDestroy disposes the timer, unsubscribes, and clears Contact only if no newer
 * chat has replaced it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Flamingo.Common.Contacts;
using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Systems;
using Flamingo.Data.BL;
using Flamingo.Data.DAL;
using Flamingo.Droid.Platform;
using Flamingo.Droid.Utils;

namespace Flamingo.Droid
{
	/// <summary>
	/// The chat with Contact: stored messages are taken out of storage as they are shown, and every
	/// line fades out.
	/// </summary>
	[Activity (Label = "", Theme = "@style/Theme.Flamingo.Chat", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ChatScreen : BaseScreen
	{
		/// <summary>
		/// The contact whose chat is showing, null when none.
		/// </summary>
		public static InterestContact Contact;

		readonly List<ChatMessage> _messages = new List<ChatMessage> ();
		readonly List<ChatMessage> _expired = new List<ChatMessage> ();
		InterestContact _contact;
		ChatScreenAdapter _adapter;
		EditText _text;
		Timer _timer;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.ChatView);
			// Contact must be set before this screen starts, as MainTabbedScreen does; if it is
			// null, the next line throws.
			_contact = Contact;
			Title = string.IsNullOrEmpty (_contact.Name) ? _contact.Phone.DisplayNumber : _contact.Name;
			_adapter = new ChatScreenAdapter (this, _messages, _contact);
			// Expired lines are only collected here; Redraw removes them from _messages on the UI
			// thread at the next timer tick.
			_adapter.MessageNeedsToBeRemoved += _expired.Add;
			FindViewById<ListView> (Resource.Id.chat_list).Adapter = _adapter;
			_text = FindViewById<EditText> (Resource.Id.message_field);
			FindViewById<Button> (Resource.Id.send_button).Click += OnSend;
			FlamingoApp.Bootstrapper.Resolve<MessagesSystem> ().MessagesUpdated += OnMessagesUpdated;
			LoadMessages ();
			_timer = new Timer (_ => RunOnUiThread (Redraw), null, 500, 500);
		}

		protected override void OnDestroy ()
		{
			_timer.Dispose ();
			FlamingoApp.Bootstrapper.Resolve<MessagesSystem> ().MessagesUpdated -= OnMessagesUpdated;
			// Another ChatScreen may already have put its own contact into the static field, so it
			// is cleared only when it still holds this chat's contact.
			if (Contact == _contact)
				Contact = null;
			base.OnDestroy ();
		}

		void OnMessagesUpdated ()
		{
			RunOnUiThread (() => {
				if (LoadMessages ())
					FlamingoApp.Bootstrapper.Resolve<MessageSoundEffect> ().PlayReceivedMessageSound ();
			});
		}

		/// <summary>
		/// Takes this contact's stored messages out of storage and shows them oldest first; those
		/// of the same second in the order they were stored.
		/// </summary>
		bool LoadMessages ()
		{
			var dataProvider = FlamingoApp.Bootstrapper.Resolve<DataProvider> ();
			var phone = long.Parse (_contact.Phone.E164);
			var taken = new List<IncomingMessage> ();
			IncomingMessage message;
			// Each fetched message is deleted at once, so GetMessageByPhone eventually returns
			// null and the loop ends; the messages live on only in _messages.
			while ((message = dataProvider.GetMessageByPhone (phone)) != null) {
				taken.Add (message);
				dataProvider.DeleteMessage (message);
			}
			// Messages with equal Time are ordered by ID, e.g. IDs 7 and 5 stamped with the same
			// second show 5 first, then 7.
			foreach (var m in taken.OrderBy (x => x.Time).ThenBy (x => x.ID))
				_messages.Add (new ChatMessage (m.Message, m.Time,
					m.Notification ? ChatMessage.MessageType.Notification : ChatMessage.MessageType.Incoming));
			_adapter.NotifyDataSetChanged ();
			// True only when at least one message was taken, which is how OnMessagesUpdated
			// decides whether to play the receive sound.
			return taken.Count > 0;
		}

		void Redraw ()
		{
			// Removes every line reported since the last tick; a line reported twice is removed
			// once, because RemoveAll only tests membership.
			_messages.RemoveAll (_expired.Contains);
			_expired.Clear ();
			_adapter.NotifyDataSetChanged ();
		}

		void OnSend (object sender, EventArgs e)
		{
			var text = _text.Text;
			// Only null or empty text is skipped; text made of spaces is still sent.
			if (string.IsNullOrEmpty (text))
				return;
			FlamingoApp.Bootstrapper.Resolve<IMessageProcessingProvider> ().SendMessageEncrypted (_contact.Phone.E164, text);
			// The local line is stamped with the device's current time, while incoming lines carry
			// their stored Time.
			_messages.Add (new ChatMessage (text, DateTime.Now, ChatMessage.MessageType.Outgoing));
			_adapter.NotifyDataSetChanged ();
			FlamingoApp.Bootstrapper.Resolve<MessageSoundEffect> ().PlaySentMessageSound ();
			FlamingoApp.Bootstrapper.Resolve<RelationshipSystem> ().UpdateUsageStatistics (_contact);
			_text.Text = string.Empty;
			UIUtils.HideSoftKeyboard (this);
		}
	}
}
