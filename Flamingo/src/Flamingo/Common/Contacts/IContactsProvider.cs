using System.Collections.Generic;

namespace Flamingo.Common.Contacts
{
    /// <summary>
    /// Cross-platform provider for the contacts info.
    /// </summary>
    public interface IContactsProvider
    {
        /// <summary>
        /// Gets all the contacts from the user's device.
        /// </summary>
        /// <returns>Contacts collection.</returns>
        IList<Contact> GetContacts();
    }
}
