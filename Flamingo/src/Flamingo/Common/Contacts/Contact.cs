/*
 * Holds one address-book entry from the contacts provider: an id, a display name, its phone pairs
 * and whether a picture exists.
 */
using System;
using System.Collections.Generic;

using Flamingo.Common.Utils;

namespace Flamingo.Common.Contacts
{
    public class Contact
    {
        public Contact(string id, string name, List<Tuple<string, string>> phones, bool hasImage)
        {
            Id = id;
            Name = name;
            Phones = phones;
            HasImage = hasImage;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// ContactsList.PreparePhoneNumber parses Item1 as the raw number and passes Item2 through
        /// as the phone label.
        /// </summary>
        public List<Tuple<string, string>> Phones { get; private set; }

        public bool HasImage { get; private set; }
    }
}
