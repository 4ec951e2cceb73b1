/*
 * Lists contacts under three tabs through one adapter. ShowTab rebuilds the adapter's items from
 * RelationshipSystem: friends, recent contacts newest first, or grouped contacts. It also updates
 * the balance label. Relationship and message events call Refresh, which reruns ShowTab for the
 * current tab on the UI thread; OnResume does the same, and OnDestroy removes these handlers.
 * Tapping a row shows its action dialog, or for a grouped contact first a dialog to pick one of
 * its numbers. Ping stores its task on the contact and redraws around the request, so the row can
 * reflect work in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Flamingo.Common;
using Flamingo.Common.Contacts;
using Flamingo.Common.Systems;
using Flamingo.Data.DAL;
using Flamingo.Droid.Utils;

namespace Flamingo.Droid
{
	/// <summary>
	/// Friends, recent and all contacts over one list; a tap pings, unpings or opens the chat.
	/// </summary>
	[Activity (Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainTabbedScreen : BaseScreen
	{
		/// <summary>
		/// Days a ping stays live.
		/// </summary>
		const string PING_PERIOD = "1";

		RelationshipSystem _relationships;
		MessagesSystem _messages;
		ContactsAdapter _adapter;
		/// <summary>
		/// 0 is friends, 1 is recent, and any other value is all contacts; the field is kept so
		/// that Refresh and OnResume redraw the same tab.
		/// </summary>
		int _tab;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.MainTabbedView);
			_relationships = FlamingoApp.Bootstrapper.Resolve<RelationshipSystem> ();
			_messages = FlamingoApp.Bootstrapper.Resolve<MessagesSystem> ();
			_adapter = new ContactsAdapter (this);
			var list = FindViewById<ListView> (Resource.Id.contacts_list);
			list.Adapter = _adapter;
			// e.Position indexes the adapter's current Items, which is the list as ShowTab last
			// built it.
			list.ItemClick += (s, e) => OnContact (_adapter [e.Position]);
			FindViewById<Button> (Resource.Id.tab_friends).Click += (s, e) => ShowTab (0);
			FindViewById<Button> (Resource.Id.tab_recent).Click += (s, e) => ShowTab (1);
			FindViewById<Button> (Resource.Id.tab_all).Click += (s, e) => ShowTab (2);
			FindViewById<Button> (Resource.Id.about_button).Click += (s, e) => StartActivity (typeof (AboutScreen));
			_relationships.FriendsListUpdated += Refresh;
			_relationships.RecentsUpdated += Refresh;
			_messages.MessagesUpdated += Refresh;
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// The list is rebuilt on every resume, so unread counts change after a chat has taken
			// a contact's stored messages.
			ShowTab (_tab);
		}

		protected override void OnDestroy ()
		{
			_relationships.FriendsListUpdated -= Refresh;
			_relationships.RecentsUpdated -= Refresh;
			_messages.MessagesUpdated -= Refresh;
			base.OnDestroy ();
		}

		void Refresh ()
		{
			RunOnUiThread (() => ShowTab (_tab));
		}

		void ShowTab (int tab)
		{
			_tab = tab;
			// Recent contacts are sorted by LastUsedTime descending, so the most recently used
			// comes first.
			IEnumerable<InterestContact> items = tab == 0 ? _relationships.FlamingoFriends
				: tab == 1 ? _relationships.RecentContacts.OrderByDescending (c => c.LastUsedTime)
				: _relationships.GetGrouppedContacts ();
			// Copied into a list because the adapter reads items by position and count.
			_adapter.Items = items.ToList ();
			_adapter.NotifyDataSetChanged ();
			FindViewById<TextView> (Resource.Id.balance_label).Text = string.Format (GetString (Resource.String.main_balance), FlamingoApp.Bootstrapper.Resolve<Session> ().Balance);
		}

		void OnContact (InterestContact contact)
		{
			// When IsSingleContact holds, the actions show at once; otherwise the picked entry of
			// GetGrouppedContact's list becomes the contact acted on.
			if (_relationships.IsSingleContact (contact)) {
				ShowActions (contact);
				return;
			}
			var numbers = _relationships.GetGrouppedContact (contact);
			new AlertDialog.Builder (this).SetTitle (contact.Name)
				.SetAdapter (new ContactDetailsAdapter (this, numbers), (s, e) => ShowActions (numbers [e.Which])).Show ();
		}

		void ShowActions (InterestContact contact)
		{
			// Item 0 reads ping or unping according to the contact's current state; item 1 opens
			// the chat.
			var items = new [] { GetString (contact.IsPinged ? Resource.String.main_unping : Resource.String.main_ping), GetString (Resource.String.main_chat) };
			new AlertDialog.Builder (this).SetTitle (contact.Name).SetItems (items, (s, e) => {
				if (e.Which == 1) {
					// ChatScreen reads its contact from this static field in OnCreate, so the
					// field is set before StartActivity.
					ChatScreen.Contact = contact;
					StartActivity (typeof (ChatScreen));
				} else if (contact.IsPinged)
					UnPing (contact);
				else if (!contact.HasTaskInProgress)
					Ping (contact);
			}).Show ();
		}

		async void Ping (InterestContact contact)
		{
			try {
				// The task is stored on the contact and the list redrawn before awaiting, so the
				// row can show the pinging state while the request runs.
				var task = FlamingoApp.Bootstrapper.Resolve<InterestsSystem> ().Ping (contact.Phone.E164, PING_PERIOD, CancellationToken.None);
				contact.PingTask = task;
				ShowTab (_tab);
				contact.Interest = await task;
			} catch (OperationCanceledException) {
			} finally {
				// The finally block clears the task and redraws whether the ping succeeded or was
				// cancelled, so the row leaves the pinging state.
				contact.PingTask = null;
				ShowTab (_tab);
			}
		}

		async void UnPing (InterestContact contact)
		{
			try {
				await FlamingoApp.Bootstrapper.Resolve<InterestsSystem> ().UnPing (contact.Phone.E164, CancellationToken.None);
				// Interest is cleared only after the server call completes; on cancellation the
				// contact keeps its ping.
				contact.Interest = null;
				ShowTab (_tab);
			} catch (OperationCanceledException) {
			}
		}

		class ContactsAdapter : BaseAdapter<InterestContact>
		{
			readonly Activity _context;
			public IList<InterestContact> Items = new List<InterestContact> ();

			public ContactsAdapter (Activity context)
			{
				_context = context;
			}

			public override long GetItemId (int position)
			{
				// Ids are plain positions, so they change whenever ShowTab replaces Items.
				return position;
			}

			public override int Count {
				get { return Items.Count; }
			}

			public override InterestContact this [int index] {
				get { return Items [index]; }
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				// Rows are recycled, so the photo, initials and texts below are set again on every
				// call.
				var view = convertView ?? _context.LayoutInflater.Inflate (Resource.Layout.ContactRow, null);
				var contact = Items [position];
				// A thumbnail is looked up only when the contact has an image; a null result shows
				// the initials instead of the photo.
				var thumbnail = contact.HasImage ? UIUtils.GetThumbnail (_context, contact.Id) : null;
				var photo = view.FindViewById<ImageView> (Resource.Id.contact_photo);
				photo.SetImageBitmap (thumbnail);
				photo.Visibility = thumbnail != null ? ViewStates.Visible : ViewStates.Gone;
				var initials = view.FindViewById<TextView> (Resource.Id.contact_initials);
				initials.Visibility = thumbnail != null ? ViewStates.Gone : ViewStates.Visible;
				initials.Text = contact.ShortName;
				if (!string.IsNullOrEmpty (contact.AssociatedColorHex))
					initials.SetBackgroundColor (Color.ParseColor (contact.AssociatedColorHex));
				view.FindViewById<TextView> (Resource.Id.contact_name).Text = string.IsNullOrEmpty (contact.Name) ? contact.Phone.DisplayNumber : contact.Name;
				// The first matching state wins: task in progress, then connected, pinged,
				// expired, else never pinged; e.g. a contact that is both connected and pinged
				// shows connected.
				view.FindViewById<TextView> (Resource.Id.contact_state).Text = _context.GetString (contact.HasTaskInProgress ? Resource.String.state_pinging
					: contact.IsConnected ? Resource.String.state_connected : contact.IsPinged ? Resource.String.state_pinged
					: contact.IsExpired ? Resource.String.state_expired : Resource.String.state_never_pinged);
				// Runs one storage query per drawn row; an empty label is shown when the count is
				// zero.
				var unread = FlamingoApp.Bootstrapper.Resolve<DataProvider> ().GetMessagesCountByPhone (long.Parse (contact.Phone.E164));
				view.FindViewById<TextView> (Resource.Id.contact_unread).Text = unread > 0 ? unread.ToString () : string.Empty;
				return view;
			}
		}
	}
}
