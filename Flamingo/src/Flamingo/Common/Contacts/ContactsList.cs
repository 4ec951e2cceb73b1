/*
 * Owns the app's working set of contacts and three views of it: every contact, Flamingo friends
 * and recently used ones. Contacts come either from the cache or from the system provider, where
 * each valid phone number becomes its own InterestContact. Assigning Contacts rebuilds the
 * by-phone hash and the by-id groups, and every lookup goes through those indexes. Friend flags,
 * last-used times and colours are then written onto those shared contact objects by the update and
 * meta-info methods, which fill FlamingoFriends and Recent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PhoneNumbers;
using Flamingo.Common.Settings;
using Flamingo.Common.Utils;
using Flamingo.Data.BL;

namespace Flamingo.Common.Contacts
{
    class ContactsList
    {
        private readonly AppSettings _settings;
        private readonly PhoneNumberUtil _phoneNumberUtil;
        private readonly IContactsProvider _contactsProvider;

        /// <summary>
        /// Indexed by digit-only E164, so lookups must pass numbers without a leading plus.
        /// </summary>
        private readonly ContactsHash _hash = new ContactsHash();
        private readonly ContactsGroupped _groupped = new ContactsGroupped();

        private IList<InterestContact> _contacts;

        public ContactsList(AppSettings settings, PhoneNumberUtil phoneNumberUtil, IContactsProvider contactsProvider)
        {
            _settings = settings;
            _phoneNumberUtil = phoneNumberUtil;
            _contactsProvider = contactsProvider;
            Contacts = new List<InterestContact>();
            FlamingoFriends = new List<InterestContact>();
            Recent = new List<InterestContact>();
        }

        public IList<InterestContact> Contacts
        {
            get { return _contacts; }
            // Both indexes are rebuilt on every assignment. Code that mutates the list in place
            // must rebuild them itself, as AddUnknownFlamingoFriends does.
            private set
            {
                _contacts = value;
                _hash.Build(_contacts);
                _groupped.Build(_contacts);
            }
        }

        public IList<InterestContact> FlamingoFriends { get; private set; }

        public IList<InterestContact> Recent { get; private set; }

        public void LoadCachedContacts(List<CachedContact> cachedContacts)
        {
            // Both lists still point at the old contact objects, so they are emptied. Only later
            // calls such as LoadContactsMetaInfo, UpdateFriends or UpdateUsageStatistics fill them
            // again.
            FlamingoFriends.Clear();
            Recent.Clear();
            Contacts = cachedContacts.Select(c => new InterestContact(c.SystemId, c.Name, 
                new Phone(c.PhoneE164, c.PhoneDisplayNumber, c.PhoneLabel), c.HasImage)).ToList();
        }

        public void ReloadContacts()
        {
            FlamingoFriends.Clear();
            Recent.Clear();
            Contacts = GetContacts();
        }

        /// <summary>
        /// Flattens each system contact into one entry per usable number, all of them sharing the
        /// contact's Id, Name and HasImage. Numbers that fail parsing or validation are dropped,
        /// and so is any number equal to the stored own phone.
        /// </summary>
        private IList<InterestContact> GetContacts()
        {
            var systemContacts = _contactsProvider.GetContacts();
            var interestContacts = new List<InterestContact>();
            var selfPhone = _settings.Phone;
            foreach (var contact in systemContacts)
            {
                foreach (var phone in contact.Phones)
                {
                    var preparedPhone = PreparePhoneNumber(phone);
                    if (preparedPhone == null)
                    {
                        // Invalid or unparsable phone number.
                        continue;
                    }
                    if (selfPhone == preparedPhone.E164)
                    {
                        // Never include yourself in the list.
                        continue;
                    }
                    interestContacts.Add(new InterestContact(contact.Id, contact.Name, preparedPhone, contact.HasImage));
                }
            }
            return interestContacts;
        }

        /// <summary>
        /// The configured country code is the default region for numbers written without an
        /// international prefix. A valid number is formatted as E164 and stripped of its plus, so
        /// "020 7946 0000" in region GB becomes "442079460000". Null comes back for an invalid
        /// number, and also when the parser throws.
        /// </summary>
        private Phone PreparePhoneNumber(Tuple<string, string> phone)
        {
            Phone result = null;

            try
            {
                var parsedPhone = _phoneNumberUtil.Parse(phone.Item1, _settings.CountryCode);
                if (_phoneNumberUtil.IsValidNumber(parsedPhone))
                {
                    var urlReadyPhone = _phoneNumberUtil.Format(parsedPhone, PhoneNumberFormat.E164)
                                                        .Replace("+", string.Empty);
                    result = new Phone(urlReadyPhone, phone.Item1, phone.Item2);
                }
            }
            catch (NumberParseException)
            {
            }

            return result;
        }

        public IList<long> GetAllPhones()
        {
            return _hash.GetPhones();
        }

        public InterestContact GetContact(string phone)
        {
            return _hash.Find(phone);
        }

        public IList<InterestContact> GetGrouppedContact(string contactId)
        {
            return _groupped.GetGrouppedContact(contactId);
        }

        public IList<InterestContact> GetGrouppedContact(InterestContact contact)
        {
            return _groupped.GetGrouppedContact(contact.Id);
        }

        /// <summary>
        /// Returns the first entry of each id group, giving one representative per address-book
        /// entry.
        /// </summary>
        public IList<InterestContact> GetGrouppedContacts()
        {
            var dict = _groupped.GetGrouppedContacts();
            var contacts = new List<InterestContact>(dict.Count);
            foreach (var group in dict)
            {
                contacts.Add(group.Value[0]);
            }
            return contacts;
        }

        public bool IsSingleContact(InterestContact contact)
        {
            return GetGrouppedContact(contact).Count == 1;
        }

        /// <summary>
        /// Only numbers present in the hash produce a friend. The matching contact object is
        /// flagged and shared with Contacts.
        /// </summary>
        public void UpdateFriends(IList<string> friendsPhones)
        {
            FlamingoFriends.Clear();
            foreach (var phone in friendsPhones)
            {
                var contact = _hash.Find(phone);
                if (contact != null)
                {
                    contact.IsFlamingoFriend = true;
                    FlamingoFriends.Add(contact);
                }
            }
        }

        /// <summary>
        /// Stamps the current time on each known number's contact. Contains uses reference equality
        /// because InterestContact does not override Equals, so a contact is added to Recent at
        /// most once.
        /// </summary>
        public void UpdateUsageStatistics(IList<string> phones)
        {
            foreach (var phone in phones)
            {
                var contact = _hash.Find(phone);
                if (contact != null)
                {
                    contact.LastUsedTime = DateTime.Now;
                    if (!Recent.Contains(contact))
                    {
                        Recent.Add(contact);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the given contact through its E164, so the instance held in the hash is the one
        /// updated, which may not be the passed one.
        /// </summary>
        public void UpdateUsageStatistics(InterestContact contact)
        {
            var contactToUpdate = _hash.Find(contact.Phone.E164);
            if (contactToUpdate != null)
            {
                contactToUpdate.LastUsedTime = DateTime.Now;
                if (!Recent.Contains(contactToUpdate))
                {
                    Recent.Add(contactToUpdate);
                }
            }
        }

        /// <summary>
        /// Clearing LastUsedTime keeps this contact out of Recent the next time
        /// LoadContactsMetaInfo runs from this data.
        /// </summary>
        public void RemoveFromRecents(InterestContact contact)
        {
            var contactToUpdate = _hash.Find(contact.Phone.E164);
            if (contactToUpdate != null)
            {
                contactToUpdate.LastUsedTime = null;
                if (Recent.Contains(contactToUpdate))
                {
                    Recent.Remove(contactToUpdate);
                }
            }
        }

        /// <summary>
        /// Each long number becomes a placeholder contact with id "friend-" plus the number.
        /// Optional meta info supplies its last-used time and colour.
        /// </summary>
        public void AddUnknownFlamingoFriends(List<Tuple<long, ContactMetaInfo>> unknownFriends)
        {
            foreach (var friend in unknownFriends)
            {
                var unknownFriend = InterestContact.CreateUnknownFlamingoFriend(friend.Item1.ToString());
                if (friend.Item2 != null)
                {
                    unknownFriend.LastUsedTime = friend.Item2.LastUsedTime;
                    unknownFriend.AssociatedColorHex = friend.Item2.AssoiciatedColorHex;
                }
                // Calling Add on the list skips the Contacts setter, which is why the indexes are
                // rebuilt by hand below.
                Contacts.Add(unknownFriend);
                FlamingoFriends.Add(unknownFriend);
                if (unknownFriend.LastUsedTime.HasValue)
                {
                    Recent.Add(unknownFriend);
                }
            }
            // The new entries sit at the end of the list, so if one shares a number with an
            // existing contact, the hash now resolves that number to the unknown friend.
            _hash.Build(_contacts);
            _groupped.Build(_contacts);
        }

        /// <summary>
        /// Rebuilds both lists from server-side meta info. Entries whose number is not in the hash
        /// are skipped, and contacts with no entry keep whatever flags they already had.
        /// </summary>
        public void LoadContactsMetaInfo(IList<ContactMetaInfo> metaInfo)
        {
            FlamingoFriends.Clear();
            Recent.Clear();
            foreach(var cmi in metaInfo)
            {
                var contact = _hash.Find(cmi.Number.ToString());
                if (contact != null)
                {
                    contact.IsFlamingoFriend = cmi.IsFlamingoFriend;
                    contact.LastUsedTime = cmi.LastUsedTime;
                    contact.AssociatedColorHex = cmi.AssoiciatedColorHex;
                    if (contact.IsFlamingoFriend)
                    {
                        FlamingoFriends.Add(contact);
                    }
                    if (contact.LastUsedTime.HasValue)
                    {
                        Recent.Add(contact);
                    }
                }
            }
        }

        /// <summary>
        /// Existing colours are kept. Only contacts whose colour is null or empty get a random one.
        /// </summary>
        public void SetRandomColorForContacts()
        {
            foreach (var contact in Contacts)
            {
                if (string.IsNullOrEmpty(contact.AssociatedColorHex))
                {
                    contact.AssociatedColorHex = ColorUtils.GetRandomColor();
                }
            }
        }
    }
}
