/*
 * Binds a list of contacts to list-view rows. Each row shows the phone's label and display number,
 * plus an icon only when the contact is a Flamingo friend. Rows are reused through convertView,
 * and the adapter keeps the list it was given rather than a copy of it.
 */
using System.Collections.Generic;

using Android.Widget;
using Android.Views;
using Android.App;

using Flamingo.Common.Contacts;
using Flamingo.Common.Analytics.GoogleAnalytics;

namespace Flamingo.Droid
{
	public class ContactDetailsAdapter : BaseAdapter<InterestContact> 
	{
		#region Public Properties

		IList<InterestContact> _items;
		readonly Activity _context;

		#endregion

		#region Constructor

		public ContactDetailsAdapter(Activity context, IList<InterestContact> contacts) 
		{
			_context = context;
			_items = contacts;
		}

		#endregion

		#region Base Adapter Methods

		/// <summary>
		/// The row position doubles as the item id, so an id names a slot in the list rather than a
		/// particular contact.
		/// </summary>
		public override long GetItemId (int position)
		{
			return position;
		}

		public override int Count {
			get {
				return _items.Count;
			}
		}

		public override InterestContact this[int index] {
			get {
				return _items[index];
			}
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			// A recycled view already holds this layout, so only a null convertView is inflated.
			if (view == null) // no view to re-use, create new
				view = _context.LayoutInflater.Inflate (Resource.Layout.ContactDetailsRowView, null);

			var result = _items [position];

			var labelView = view.FindViewById<TextView>(Resource.Id.label_textView);
			labelView.Text = result.Phone.Label;

			var iconView = view.FindViewById<ImageView>(Resource.Id.label_image);
			// The else branch clears the icon because a recycled row may still show the previous
			// contact's friend icon.
			if (result.IsFlamingoFriend)
				iconView.SetImageResource (Resource.Drawable.filterAll);
			else
				iconView.SetImageDrawable (null);

			var phoneNumberView = view.FindViewById<TextView>(Resource.Id.phoneNumber_textView);
			phoneNumberView.Text = result.Phone.DisplayNumber;

			return view;
		}

		#endregion

	}
}
