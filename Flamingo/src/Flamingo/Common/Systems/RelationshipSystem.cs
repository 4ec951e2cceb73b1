/*
 * Keeps the device contact list in line with cached contacts, the server's friend list and locally
 * stored per-contact details, and delegates the list logic to a ContactsList built in the
 * constructor. ReloadCachedContacts fills the list from the cache. UpdateContactsMetaInfo reloads
 * contacts, reapplies stored details, sends phonebook changes, fetches friends and adds stored
 * unknown friends, then saves the details and raises FriendsListUpdated. Changes to usage or
 * recents are saved immediately and raise RecentsUpdated. Incoming phone numbers that match no
 * contact are stored as unknown friends and added to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common.Contacts;
using Flamingo.Common.Facades;
using Flamingo.Common.Services.Relationships;
using Flamingo.Common.Settings;
using Flamingo.Common.Utils;
using Flamingo.Data.BL;
using Flamingo.Data.DAL;
using PhoneNumbers;


namespace Flamingo.Common.Systems
{
	public class RelationshipSystem
	{
		private readonly RelationshipsService _relationshipsService;
		private readonly RequestFacade _requestFacade;
		private readonly ContactsList _contactsList;
		private readonly Session _session;
		private readonly DataProvider _dataProvider;


		/// <summary>
		/// Starts with an empty handler, so both events can be raised without a null check.
		/// </summary>
		public event Action FriendsListUpdated = () => { };
		public event Action RecentsUpdated = () => { };


		public RelationshipSystem(
			RelationshipsService relationshipsService,
			RequestFacade requestFacade,
			AppSettings settings,
			PhoneNumberUtil phoneNumberUtil,
			IContactsProvider contactsProvider,
			DataProvider dataProvider,
			Session session)
		{
			_relationshipsService = relationshipsService;
			_requestFacade = requestFacade;
			_session = session;
			_dataProvider = dataProvider;
			_contactsList = new ContactsList(settings, phoneNumberUtil, contactsProvider);
		}

		public IList<InterestContact> AllContacts
		{
			get
			{
				return _contactsList.Contacts;
			}
		}

		public IList<InterestContact> FlamingoFriends
		{
			get
			{
				return _contactsList.FlamingoFriends;
			}
		}

		public IList<InterestContact> RecentContacts
		{
			get
			{
				return _contactsList.Recent;
			}
		}

		public InterestContact GetContact(string phone)
		{
			return _contactsList.GetContact(phone);
		}

		public IList<InterestContact> GetGrouppedContact(string contactId)
		{
			return _contactsList.GetGrouppedContact(contactId);
		}

		public IList<InterestContact> GetGrouppedContact(InterestContact contact)
		{
			return _contactsList.GetGrouppedContact(contact);
		}

		public IList<InterestContact> GetGrouppedContacts()
		{
			return _contactsList.GetGrouppedContacts();
		}

		public bool IsSingleContact(InterestContact contact)
		{
			return _contactsList.IsSingleContact(contact);
		}

		public void RemoveFromRecents(InterestContact contact)
		{
			_contactsList.RemoveFromRecents(contact);
			RecentsUpdated();
			SaveContactsMetaInfo();

		}

		public void UpdateUsageStatistics(InterestContact contact)
		{
			_contactsList.UpdateUsageStatistics(contact);
			RecentsUpdated();
			SaveContactsMetaInfo();
		}

		public void UpdateUsageStatistics(IList<string> phones)
		{
			_contactsList.UpdateUsageStatistics(phones);
			RecentsUpdated();
			SaveContactsMetaInfo();
		}

		/// <summary>
		/// Returns false when the cache is empty and leaves the list untouched in that case.
		/// </summary>
		public bool ReloadCachedContacts()
		{
			var cachedContacts = _dataProvider.GetCachedContacts();
			if (cachedContacts.Count > 0)
			{
				_contactsList.LoadCachedContacts(cachedContacts);
				LoadContactsMetaInfo();
				LoadUnknownFlamingoFriends();

				return true;
			}

			return false;
		}

		public async Task<Unit> UpdateContactsMetaInfo()
		{
			// Stored details are loaded after the reload, so they attach to the freshly loaded
			// contacts.
			_contactsList.ReloadContacts();
			LoadContactsMetaInfo();

			_contactsList.SetRandomColorForContacts();

			await UpdatePhonebook();
			await ReloadFriends();

			LoadUnknownFlamingoFriends();

			SaveContactsMetaInfo();

			FriendsListUpdated();

			return Unit.Nothing;
		}

		private async Task<Unit> ReloadFriends()
		{
			// The friend request goes through the request facade, with no cancellation.
			var friends = await _requestFacade.Execute(() => _relationshipsService.GetFriends(CancellationToken.None), CancellationToken.None);

			_contactsList.UpdateFriends(friends);

			return Unit.Nothing;
		}

		private async Task<Unit> UpdatePhonebook()
		{
			var cachedPhones = _dataProvider.GetPhones();
			var phones = _contactsList.GetAllPhones();

			// The stored and current phone lists are compared in order. A diff is sent only when
			// they differ, and it covers every phone when nothing was stored before. If the upload
			// fails, the method returns early and skips both replacing the stored phones and
			// SaveCachedContacts, so the next update diffs against the old list again.
			if (!cachedPhones.SequenceEqual(phones))
			{
				try
				{
					PhoneBookUtils.PhoneBookDiff diff;

					if (cachedPhones.Count > 0)
					{
						diff = PhoneBookUtils.GetPhonebookDiff(cachedPhones, phones);
					}
					else
					{
						diff = PhoneBookUtils.GetInitialPhonebookDiff(phones);
					}

					await _relationshipsService.UpdatePhonebook(diff, CancellationToken.None);
				}
				catch(Exception)
				{
					return Unit.Nothing;
				}

				_dataProvider.ClearPhones();
				_dataProvider.SavePhones(phones);
			}

			// Reached when the phones were unchanged or the upload succeeded.
			SaveCachedContacts();

			return Unit.Nothing;
		}

		private void SaveCachedContacts()
		{
			// Clearing first replaces the whole cache with the current list.
			_dataProvider.ClearCachedContacts();
			_dataProvider.SaveCachedContacts(AllContacts.Select(c =>
					new CachedContact
					{
						SystemId = c.Id,
						Name = c.Name,
						PhoneE164 = c.Phone.E164,
						PhoneDisplayNumber = c.Phone.DisplayNumber,
						PhoneLabel = c.Phone.Label,
						HasImage = c.HasImage
					}));
		}

		private void LoadContactsMetaInfo()
		{
			var contactsMetaInfo = _dataProvider.GetContactsMetaInfo();
			_contactsList.LoadContactsMetaInfo(contactsMetaInfo);
		}

		private void SaveContactsMetaInfo()
		{
			_dataProvider.ClearContactsMetaInfo();
			// Each Number is the contact's E164 text parsed as a long, and the parse throws for
			// text that is not an integer.
			var metaInfo = _contactsList.Contacts.Select(x => new ContactMetaInfo
			{
				Number = long.Parse(x.Phone.E164),
				IsFlamingoFriend = x.IsFlamingoFriend,
				LastUsedTime = x.LastUsedTime,
				AssoiciatedColorHex = x.AssociatedColorHex
			}).ToList();

			_dataProvider.SaveContactsMetaInfo(metaInfo);
		}

		/// <summary>
		/// Skips the system contact's number and any number that already matches a contact, and
		/// collects each remaining number once. For example, [5, 7, 5] with 7 known gives [5].
		/// Storage, list, colors and saved details change only when at least one new number is
		/// found.
		/// </summary>
		public void CheckUnknownFlamingoFriends(List<long> incomingPhones)
		{
			var unknownPhones = new List<long>();

			foreach(var phone in incomingPhones)
			{
				if(InterestContact.SystemContact.Phone.E164 == phone.ToString())
				{
					continue;
				}

				var contact = _contactsList.GetContact(phone.ToString());

				if(contact == null)
				{
					var exists = unknownPhones.Contains(phone);

					if(!exists)
					{
						unknownPhones.Add(phone);
					}
				}
			}

			if(unknownPhones.Count > 0)
			{
				_dataProvider.SaveUnknownFlamingoFriends(unknownPhones);

				LoadUnknownFlamingoFriends();

				_contactsList.SetRandomColorForContacts();

				SaveContactsMetaInfo();
			}

		}

		/// <summary>
		/// A stored unknown friend whose matching contact is itself an unknown entry is left alone.
		/// If a real contact now has that number, the stored record is deleted. If no contact
		/// matches, the number is added with its stored details.
		/// </summary>
		private void LoadUnknownFlamingoFriends()
		{
			var unknownFriends = new List<Tuple<long, ContactMetaInfo>>();

			var registeredUnknownFriends = _dataProvider.GetUnknownFlamingoFriends();
			foreach(var friend in registeredUnknownFriends)
			{
				var contact = _contactsList.GetContact(friend.Number.ToString());
				if(contact != null)
				{
					if(contact.IsUnknownContact)
					{
						continue;
					}

					_dataProvider.DeleteUnknownFlamingoFriend(friend);

				}
				else
				{
					var info = _dataProvider.GetContactMetaInfo(friend.Number);
					unknownFriends.Add(new Tuple<long, ContactMetaInfo>(friend.Number, info));
				}
			}

			if(unknownFriends.Count > 0)
			{
				_contactsList.AddUnknownFlamingoFriends(unknownFriends);
			}
		}
	}
}
