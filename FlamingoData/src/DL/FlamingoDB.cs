/*
 * Wraps one SQLiteConnection and makes sure the six entity tables exist when it is constructed.
 * Every method takes a lock on one static object, so calls from any thread, and from any
 * FlamingoDB instance, run one at a time. The generic methods work on any IBusinessEntity through
 * its ID: SaveItem picks insert or update, SaveItems wraps many saves in one transaction, and
 * DeleteItem and ClearTable remove rows by key or all at once. A few typed queries look up
 * messages and contact data by phone number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flamingo.Data.BL;
using Flamingo.Data.BL.Contracts;
using SQLite.Net;

namespace Flamingo.Data.DL
{
    public class FlamingoDB
    {
        private readonly SQLiteConnection _database;
        /// <summary>
        /// Static, so the lock is shared by all instances even when they hold different
        /// connections.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// Creating the tables here means every other method can assume they exist.
        /// </summary>
        public FlamingoDB(SQLiteConnection conn)
        {
            _database = conn;
            _database.CreateTable<PhoneNumber>();
            _database.CreateTable<ContactMetaInfo>();
            _database.CreateTable<UserNote>();
            _database.CreateTable<IncomingMessage>();
            _database.CreateTable<CachedContact>();
            _database.CreateTable<UnknownFlamingoFriend>();
        }

        /// <summary>
        /// Picks the newest message from this sender by Time; null when the sender has none.
        /// </summary>
        public IncomingMessage GetMessageByPhone(long phone)
        {
            lock (_locker)
            {
                return _database.Table<IncomingMessage>()
                    .Where(m => m.From == phone)
                    .OrderByDescending(x => x.Time)
                    .FirstOrDefault();
            }
        }

        public int GetMessagesCountByPhone(long phone)
        {
            lock (_locker)
            {
                return _database.Table<IncomingMessage>().Count(x => x.From == phone);
            }
        }

        /// <summary>
        /// InsertAll adds each item as a new row and does no update by ID.
        /// </summary>
        public void SavePhones(IEnumerable<PhoneNumber> phones)
        {
            lock (_locker)
            {
                _database.InsertAll(phones);
            }
        }

        public void SaveContactsMetaInfo(IEnumerable<ContactMetaInfo> contactsMetaInfo)
        {
            lock (_locker)
            {
                _database.InsertAll(contactsMetaInfo);
            }
        }

        public ContactMetaInfo GetContactMetaInfo(long phone)
        {
            lock (_locker)
            {
                return _database.Table<ContactMetaInfo>().FirstOrDefault(x => x.Number == phone);
            }
        }

        public IEnumerable<T> GetItems<T>() where T : class, IBusinessEntity
        {
            lock (_locker)
            {
                // ToList runs the query while the lock is held; a lazy result would be read later,
                // outside the lock.
                return _database.Table<T>().Select(i => i).ToList();
            }
        }

        public T GetItem<T>(int id) where T : class, IBusinessEntity
        {
            lock (_locker)
            {
                // Returns null when no row has this ID.
                return _database.Table<T>().FirstOrDefault(x => x.ID == id);
            }
        }

        /// <summary>
        /// ID 0 marks an entity that has not been stored: a new UserNote with ID 0 is inserted,
        /// while one loaded with ID 5 updates row 5.
        /// </summary>
        public int SaveItem<T>(T item) where T : IBusinessEntity
        {
            lock (_locker)
            {
                if (item.ID != 0)
                {
                    _database.Update(item);
                    return item.ID;
                }
                _database.Insert(item);
                return item.ID;
            }
        }

        public void SaveItems<T>(IEnumerable<T> items) where T : IBusinessEntity
        {
            lock (_locker)
            {
                // The lock is reentrant, so the nested SaveItem calls on this same thread can take
                // it again. The items, including a lazy Select from DataProvider, are enumerated
                // inside the transaction, and an exception rolls back the whole batch.
                _database.RunInTransaction(() =>
                {
                    foreach (var item in items)
                    {
                        SaveItem(item);
                    }
                });
            }
        }

        public int DeleteItem<T>(int id) where T : IBusinessEntity, new()
        {
            lock (_locker)
            {
                // Returns the number of rows deleted, 0 when no row has this ID.
                return _database.Delete<T>(id);
            }
        }

        public void ClearTable<T>() where T : IBusinessEntity, new()
        {
            lock (_locker)
            {
                // Removes every row but leaves the table itself in place.
                _database.DeleteAll<T>();
            }
        }
    }
}
