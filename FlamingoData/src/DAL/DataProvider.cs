/*
 * Gives the rest of the program one entry point to the FlamingoDB store. Each method forwards to
 * FlamingoDB, turning query results into lists and converting between plain long numbers and the
 * PhoneNumber or UnknownFlamingoFriend row types. Deletes pass only the entity's ID, so the other
 * field values play no part in which row goes.
 */
using System.Collections.Generic;
using System.Linq;
using Flamingo.Data.BL;
using Flamingo.Data.DL;


namespace Flamingo.Data.DAL
{
    public class DataProvider
    {
        private readonly FlamingoDB _dbInstance;

        public DataProvider(FlamingoDB dbInstance)
        {
            _dbInstance = dbInstance;
        }

        /// <summary>
        /// Returns the latest message from this number by Time, or null if there is none.
        /// </summary>
        public IncomingMessage GetMessageByPhone(long phone)
        {
            return _dbInstance.GetMessageByPhone(phone);
        }

        public int GetMessagesCountByPhone(long phone)
        {
            return _dbInstance.GetMessagesCountByPhone(phone);
        }

        /// <summary>
        /// Each message with ID 0 is inserted and every other message is updated, all in one
        /// transaction.
        /// </summary>
        public void SaveMessages(IList<IncomingMessage> messages)
        {
            _dbInstance.SaveItems(messages);
        }

        public void DeleteMessage(IncomingMessage message)
        {
            _dbInstance.DeleteItem<IncomingMessage>(message.ID);
        }

        public IList<UserNote> GetUserNotes()
        {
            return _dbInstance.GetItems<UserNote>().ToList();
        }

        public UserNote GetUserNote(int id)
        {
            return _dbInstance.GetItem<UserNote>(id);
        }

        /// <summary>
        /// Inserts when note.ID is 0, otherwise overwrites the row with that ID.
        /// </summary>
        public void SaveUserNote(UserNote note)
        {
            _dbInstance.SaveItem(note);
        }

        public void DeleteUserNote(UserNote note)
        {
            _dbInstance.DeleteItem<UserNote>(note.ID);
        }

        /// <summary>
        /// Returns the first row whose Number matches, or null; if several rows share a number,
        /// which one comes back is not chosen here.
        /// </summary>
        public ContactMetaInfo GetContactMetaInfo(long phone)
        {
            return _dbInstance.GetContactMetaInfo(phone);
        }

        public IList<ContactMetaInfo> GetContactsMetaInfo()
        {
            return _dbInstance.GetItems<ContactMetaInfo>().ToList();
        }

        /// <summary>
        /// Goes through InsertAll rather than SaveItems, so rows are added without the ID check
        /// that would choose an update.
        /// </summary>
        public void SaveContactsMetaInfo(IList<ContactMetaInfo> contactsMetaInfo)
        {
            _dbInstance.SaveContactsMetaInfo(contactsMetaInfo);
        }

        public void ClearContactsMetaInfo()
        {
            _dbInstance.ClearTable<ContactMetaInfo>();
        }


        public void ClearPhones()
        {
            _dbInstance.ClearTable<PhoneNumber>();
        }

        /// <summary>
        /// Unwraps the stored rows to bare numbers; an empty table gives an empty list.
        /// </summary>
        public IList<long> GetPhones()
        {
            var phoneNumbers = _dbInstance.GetItems<PhoneNumber>();
            return phoneNumbers.Select(x => x.Number).ToList();
        }

        /// <summary>
        /// Each number becomes a new PhoneNumber with ID 0 and is appended; existing rows stay and
        /// repeated numbers are stored again, so ClearPhones is the way to empty the table.
        /// </summary>
        public void SavePhones(IList<long> phones)
        {
            _dbInstance.SavePhones(phones.Select(phone => new PhoneNumber {Number = phone}));
        }


        public List<UnknownFlamingoFriend> GetUnknownFlamingoFriends()
        {
            return _dbInstance.GetItems<UnknownFlamingoFriend>().ToList();
        }

        /// <summary>
        /// New rows have ID 0, so SaveItems inserts every number rather than updating.
        /// </summary>
        public void SaveUnknownFlamingoFriends(IList<long> phones)
        {
            _dbInstance.SaveItems(phones.Select(phone => new UnknownFlamingoFriend {Number = phone}));
        }

        public void DeleteUnknownFlamingoFriend(UnknownFlamingoFriend friend)
        {
            _dbInstance.DeleteItem<UnknownFlamingoFriend>(friend.ID);
        }

        public List<CachedContact> GetCachedContacts()
        {
            return _dbInstance.GetItems<CachedContact>().ToList();
        }

        public void SaveCachedContacts(IEnumerable<CachedContact> cachedContacts)
        {
            _dbInstance.SaveItems(cachedContacts);
        }

        public void ClearCachedContacts()
        {
            _dbInstance.ClearTable<CachedContact>();
        }

        /// <summary>
        /// Empties all six tables one after another, each under its own lock and outside any shared
        /// transaction, so if one call throws, the tables cleared before it stay empty.
        /// </summary>
        public void DeleteAccount()
        {
            _dbInstance.ClearTable<PhoneNumber>();
            _dbInstance.ClearTable<ContactMetaInfo>();
            _dbInstance.ClearTable<UserNote>();
            _dbInstance.ClearTable<IncomingMessage>();
            _dbInstance.ClearTable<CachedContact>();
            _dbInstance.ClearTable<UnknownFlamingoFriend>();
        }
    }
}
