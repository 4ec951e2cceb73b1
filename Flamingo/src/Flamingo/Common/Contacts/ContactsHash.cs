/*
 * Maps each contact's E164 string to the contact so that ContactsList can look contacts up by
 * phone number. The table is rebuilt from scratch on every Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flamingo.Common.Contacts
{
    class ContactsHash
    {
        private readonly Dictionary<string, InterestContact> _map = new Dictionary<string, InterestContact>();

        public void Build(IList<InterestContact> contacts)
        {
            _map.Clear();
            foreach (var c in contacts)
            {
                // The indexer overwrites existing keys, so when two entries share a number the
                // later one in the list is the one kept.
                _map[c.Phone.E164] = c;
            }
        }

        public InterestContact Find(string e164)
        {
            InterestContact contact;
            _map.TryGetValue(e164, out contact);
            return contact;
        }

        /// <summary>
        /// Keys are digit-only E164 strings, for example "442079460000", which parse to longs. The
        /// result is sorted ascending.
        /// </summary>
        public IList<long> GetPhones()
        {
            var phones = _map.Keys.Select(long.Parse).ToList();
            phones.Sort();
            return phones;
        }
    }
}
