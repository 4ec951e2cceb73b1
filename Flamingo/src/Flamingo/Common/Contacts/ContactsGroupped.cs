/*
 * Indexes contacts by their Id so that entries sharing one Id can be fetched together.
 * ContactsList creates one InterestContact per valid phone, so one address-book entry with three
 * numbers becomes a group of three.
 */
using System.Collections.Generic;

namespace Flamingo.Common.Contacts
{
    public class ContactsGroupped
    {
        private readonly Dictionary<string, IList<InterestContact>> _map = new Dictionary<string, IList<InterestContact>>();

        /// <summary>
        /// Discards the old index first. Within each group the entries keep their input order, and
        /// a group is created only when an entry is added, so no group is ever empty.
        /// </summary>
        public void Build(IList<InterestContact> contacts)
        {
            _map.Clear();
            foreach (var c in contacts)
            {
                if (!_map.ContainsKey(c.Id))
                {
                    _map.Add(c.Id, new List<InterestContact>());
                }
                _map[c.Id].Add(c);
            }
        }

        /// <summary>
        /// Returns null when no contact has this id.
        /// </summary>
        public IList<InterestContact> GetGrouppedContact(string id)
        {
            IList<InterestContact> contacts;
            _map.TryGetValue(id, out contacts);
            return contacts;
        }

        /// <summary>
        /// Returns the internal dictionary itself, so a later Build changes what the caller sees.
        /// </summary>
        public Dictionary<string, IList<InterestContact>> GetGrouppedContacts()
        {
            return _map;
        } 
    }
}
