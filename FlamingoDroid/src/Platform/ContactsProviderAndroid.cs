/*
 * Reads every phone row from the contacts provider and groups the rows by contact id into Contact
 * objects. Each contact collects its numbers, each number with its display label. Name and photo
 * presence come from the contact's first row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Provider;
using Flamingo.Common.Contacts;
using PhoneColumns = Android.Provider.ContactsContract.CommonDataKinds.Phone;

namespace Flamingo.Droid.Platform
{
	/// <summary>
	/// One query over the phone rows, which carry their contact's id, name and photo id.
	/// </summary>
	public class ContactsProviderAndroid : IContactsProvider
	{
		readonly Context _context;

		public ContactsProviderAndroid (Context context)
		{
			_context = context;
		}

		public IList<Contact> GetContacts ()
		{
			var contacts = new Dictionary<string, Contact> ();
			string[] projection = {
				PhoneColumns.InterfaceConsts.ContactId, PhoneColumns.InterfaceConsts.DisplayName, PhoneColumns.InterfaceConsts.PhotoId,
				PhoneColumns.Number, PhoneColumns.InterfaceConsts.Type, PhoneColumns.InterfaceConsts.Label
			};
			var cursor = _context.ContentResolver.Query (PhoneColumns.ContentUri, projection, null, null, null);
			while (cursor.MoveToNext ())
			{
				var id = cursor.GetString (0);
				Contact contact;
				// A contact with three numbers yields three rows but only one Contact, which ends
				// up with three phones.
				if (!contacts.TryGetValue (id, out contact))
					contacts [id] = contact = new Contact (id, cursor.GetString (1), new List<Tuple<string, string>> (), !cursor.IsNull (2));
				// GetTypeLabel returns the row's own Label for a custom type, otherwise the
				// localized name of the type.
				var label = PhoneColumns.GetTypeLabel (_context.Resources, (PhoneDataKind)cursor.GetInt (4), cursor.GetString (5));
				contact.Phones.Add (Tuple.Create (cursor.GetString (3), label));
			}
			cursor.Close ();
			return contacts.Values.ToList ();
		}
	}
}
