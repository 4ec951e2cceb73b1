/*
 * Checks the SQLite layer directly: FlamingoDB's generic save methods and DataProvider's typed
 * queries over one connection to a fresh database file. xUnit creates a new instance for each
 * test, so each test gets its own temp file named by a new GUID. Dispose closes the connection
 * before deleting that file. Tests write through one layer and read through the other, which also
 * checks that both agree on the stored rows.
 */
using System;
using System.IO;
using System.Linq;
using Flamingo.Data.BL;
using Flamingo.Data.DAL;
using Flamingo.Data.DL;
using SQLite.Net;
using Xunit;

namespace Flamingo.Tests
{
    public class StorageTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
        private readonly SQLiteConnection _connection;
        private readonly FlamingoDB _db;
        private readonly DataProvider _data;

        public StorageTests()
        {
            // Built in this order because FlamingoDB wraps the connection and DataProvider wraps
            // FlamingoDB.
            _connection = new SQLiteConnection(_path);
            _db = new FlamingoDB(_connection);
            _data = new DataProvider(_db);
        }

        public void Dispose()
        {
            _connection.Dispose();
            File.Delete(_path);
        }

        [Fact]
        public void SaveItemInsertsAtIdZeroAndUpdatesOtherwise()
        {
            var note = new UserNote { Text = "first", CreationTime = new DateTime(2026, 1, 2, 3, 4, 5) };
            // SaveItem returns the new key and writes it back into note.ID, so saving the same
            // object again becomes an update rather than a second row.
            var id = _db.SaveItem(note);
            Assert.NotEqual(0, id);
            Assert.Equal(id, note.ID);

            note.Text = "second";
            Assert.Equal(id, _db.SaveItem(note));
            var stored = Assert.Single(_data.GetUserNotes());
            Assert.Equal("second", stored.Text);
            // CreationTime must come back equal to the stored value, seconds included.
            Assert.Equal(note.CreationTime, stored.CreationTime);
        }

        /// <summary>
        /// An entity type with no table behind it, used to make a batch save fail partway.
        /// </summary>
        private class Unstored : Flamingo.Data.BL.Contracts.BusinessEntityBase { }

        [Fact]
        public void SaveItemsUpdatesSetIdsAndRollsBackWhenOneFails()
        {
            _data.SaveUnknownFlamingoFriends(new long[] { 1, 2 });
            // Taken as the row holding number 1; the expected order below confirms it has the
            // lowest ID.
            var saved = _data.GetUnknownFlamingoFriends()[0];
            // A mixed batch: the item with ID 0 becomes a new row, the one carrying an existing ID
            // overwrites that row's number.
            _db.SaveItems(new[] { new UnknownFlamingoFriend { Number = 3 }, new UnknownFlamingoFriend { ID = saved.ID, Number = 9 } });
            // By ID: the first row changed from 1 to 9, the untouched 2, and the new 3 last.
            Assert.Equal(new long[] { 9, 2, 3 }, _data.GetUnknownFlamingoFriends().OrderBy(f => f.ID).Select(f => f.Number));

            // Unstored has no table, so its save fails and the note saved before it goes too.
            var items = new Flamingo.Data.BL.Contracts.IBusinessEntity[] { new UserNote { Text = "x" }, new Unstored { ID = 5 } };
            Assert.ThrowsAny<Exception>(() => _db.SaveItems(items));
            Assert.Empty(_data.GetUserNotes());
        }

        [Fact]
        public void MessagesByPhoneGiveTheNewestAndTheCount()
        {
            var now = DateTime.Now;
            // Three messages from 42 at −5, 0 and −1 minutes, plus one from 7 newer than all, so
            // the per-phone query must filter by sender before taking the latest time.
            _data.SaveMessages(new[]
            {
                new IncomingMessage("old", 42, now.AddMinutes(-5), false),
                new IncomingMessage("new", 42, now, true),
                new IncomingMessage("middle", 42, now.AddMinutes(-1), false),
                new IncomingMessage("other", 7, now.AddMinutes(1), false)
            });

            var newest = _data.GetMessageByPhone(42);
            Assert.Equal("new", newest.Message);
            Assert.Equal(42, newest.From);
            // DateTime.Now must survive storage exactly for this equality to hold.
            Assert.Equal(now, newest.Time);
            Assert.True(newest.Notification);
            Assert.Equal(3, _data.GetMessagesCountByPhone(42));
            // An unknown number gives null, not an exception.
            Assert.Null(_data.GetMessageByPhone(5));

            _data.DeleteMessage(newest);
            // With the newest deleted, the one from −1 minute becomes the latest.
            Assert.Equal("middle", _data.GetMessageByPhone(42).Message);
        }

        [Fact]
        public void DeleteAccountEmptiesAllSixTables()
        {
            // Both copies of 1 are stored and returned, so phone numbers are kept as rows with no
            // uniqueness check.
            _data.SavePhones(new long[] { 1, 1 });
            _data.SaveContactsMetaInfo(new[] { new ContactMetaInfo { Number = 1 } });
            _data.SaveUserNote(new UserNote { Text = "x" });
            _data.SaveMessages(new[] { new IncomingMessage("m", 1, DateTime.Now, false) });
            _data.SaveCachedContacts(new[] { new CachedContact { Name = "A", PhoneE164 = "+1" } });
            _data.SaveUnknownFlamingoFriends(new long[] { 1 });
            Assert.Equal(new long[] { 1, 1 }, _data.GetPhones());

            _data.DeleteAccount();

            Assert.Empty(_data.GetPhones());
            Assert.Empty(_data.GetContactsMetaInfo());
            Assert.Empty(_data.GetUserNotes());
            // Messages are checked through the per-phone lookup, which must now return null.
            Assert.Null(_data.GetMessageByPhone(1));
            Assert.Empty(_data.GetCachedContacts());
            Assert.Empty(_data.GetUnknownFlamingoFriends());
        }
    }
}
