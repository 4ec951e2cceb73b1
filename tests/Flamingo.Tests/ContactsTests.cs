using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flamingo.Common.Contacts;
using Flamingo.Common.Settings;
using Flamingo.Common.Systems;
using Xunit;

namespace Flamingo.Tests
{
    [Collection("server")]
    public class ContactsTests
    {
        private static Contact Person(string id, string name, params string[] numbers)
        {
            return new Contact(id, name, numbers.Select(n => Tuple.Create(n, "mobile")).ToList(), false);
        }

        private static IEnumerable<string> Phones(IEnumerable<InterestContact> contacts)
        {
            return contacts.Select(c => c.Phone.E164).OrderBy(p => p);
        }

        [Fact]
        public async Task ContactsListKeepsValidNumbersGroupsFriendsAndMetaInfo()
        {
            var server = FakeServer.Instance;
            server.Handle = (method, body) => method == "getFriends" ? "{\"items\":[\"12025550143\",\"442079460018\",\"19999999999\"]}" : "";
            using (var app = new TestApp())
            {
                var settings = app.Resolve<AppSettings>();
                settings.CountryCode = "US";
                settings.Phone = "12025550100";
                app.Contacts.Add(Person("1", "Ann Lee", "+1 202-555-0143", "(202) 555-0144", "not a number"));
                app.Contacts.Add(Person("2", "Me", "202 555 0100", "12"));
                app.Contacts.Add(Person("3", "Cy", "+44 20 7946 0018"));
                var contacts = app.Resolve<RelationshipSystem>();

                await contacts.UpdateContactsMetaInfo();
                Assert.Equal(new[] { "12025550143", "12025550144", "442079460018" }, Phones(contacts.AllContacts));
                Assert.Equal(2, contacts.GetGrouppedContact("1").Count);
                Assert.Equal(new[] { "1", "3" }, contacts.GetGrouppedContacts().Select(c => c.Id));
                Assert.Equal(new[] { "12025550143", "442079460018" }, Phones(contacts.FlamingoFriends));
                Assert.All(contacts.AllContacts, c => Assert.StartsWith("#", c.AssociatedColorHex));
                var upload = server.Bodies("updatePhonebook").Single();
                Assert.Empty(upload["phonebook"]);
                Assert.Equal(new[] { "12025550143", "12025550144", "442079460018" }, upload["phonesAdded"].Select(p => (string)p));

                contacts.CheckUnknownFlamingoFriends(new List<long> { 15550009999, 12025550144, 15550009999 });
                var stranger = contacts.GetContact("15550009999");
                Assert.True(stranger.IsUnknownContact);
                Assert.Contains(stranger, contacts.FlamingoFriends);
                var cy = contacts.GetContact("442079460018");
                contacts.UpdateUsageStatistics(cy);
                Assert.Equal(new[] { cy }, contacts.RecentContacts);

                app.Contacts.RemoveAt(2);
                app.Contacts.Add(Person("4", "Di", "2025550145"));
                using (var restarted = new TestApp(app))
                {
                    var cached = restarted.Resolve<RelationshipSystem>();
                    Assert.True(cached.ReloadCachedContacts());
                    Assert.Equal(new[] { "12025550143", "12025550144", "15550009999", "442079460018" }, Phones(cached.AllContacts));
                    Assert.Equal(new[] { "12025550143", "15550009999", "442079460018" }, Phones(cached.FlamingoFriends));
                    Assert.Equal(new[] { "442079460018" }, Phones(cached.RecentContacts));
                    Assert.Equal(cy.AssociatedColorHex, cached.GetContact("442079460018").AssociatedColorHex);

                    await cached.UpdateContactsMetaInfo();
                    upload = server.Bodies("updatePhonebook").Single();
                    Assert.Equal(3, upload["phonebook"].Count());
                    Assert.Equal(new[] { "12025550145" }, upload["phonesAdded"].Select(p => (string)p));
                    Assert.Equal(new[] { "442079460018" }, upload["phonesRemoved"].Select(p => (string)p));
                    Assert.Equal(new[] { "12025550143", "15550009999" }, Phones(cached.FlamingoFriends));
                }
            }
        }
    }
}
