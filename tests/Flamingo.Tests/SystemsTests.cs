/*
 * Runs end-to-end scenarios against the shared FakeServer. One drives a separate device process
 * through launch, an install-referrer broadcast and the registration screens, then compares the
 * exact JSON of the register call. The other builds a TestApp and exercises UserNotesSystem and
 * its update event. Joining the "server" collection keeps these tests from running in parallel
 * with others in it, since they clear and read the one server's request log and replace its
 * Handle.
 */
using System;
using System.IO;
using System.Linq;
using Flamingo.Common.Systems;
using Flamingo.Data.BL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Flamingo.Tests
{
    [Collection("server")]
    public class SystemsTests
    {
        [Fact]
        public void DeviceInfoAndTheReferrerReachTheServerWithTheRegistration()
        {
            var server = FakeServer.Instance;
            server.Requests.Clear();
            // Only register gets a body with an installId; every other method gets an empty JSON
            // object.
            server.Handle = (method, body) => method == "register" ? "{\"installId\":\"i1\"}" : "{}";
            var dir = Path.Combine(Path.GetTempPath(), "flamingo-" + Guid.NewGuid().ToString("N"));
            try
            {
                using var device = new DeviceProcess(server.Url, dir);
                device.Send("launch");
                // The referrer is sent URL-encoded and must reach the server decoded, as
                // utm_source=news.
                device.Send("broadcast com.android.vending.INSTALL_REFERRER referrer=utm_source%3Dnews");
                device.Send("page tutorial_pager 2");
                device.Send("tap Tutorial_confirmButton");
                // The number is typed in national form; the register body must carry it with the
                // leading 1 added, as 12015550123.
                device.Send("type phone_field 2015550123");
                device.Send("tap register_button");
                var expected = JObject.Parse("{phone:'12015550123',referrer:'utm_source=news',advertiserId:'',appVersion:'1.0',device:'Stand-in Device'," +
                    "deviceHasGSM:true,macAddress:'02:00:00:00:00:00',os:'Android',osVersion:'4.4.2',platform:'Android',userCountry:'US',vendorId:'stubs',locale:'en'}");
                // Exactly one register request may have been sent during the whole flow.
                var sent = Assert.Single(server.Bodies("register"));
                Assert.True(JToken.DeepEquals(expected, sent), sent.ToString());
            }
            finally
            {
                // Runs in finally so the device's directory is removed even when an assertion
                // fails.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UserNotesAreSavedListedNewestFirstAndDeletedWithAnEvent()
        {
            using var app = new TestApp();
            var notes = app.Resolve<UserNotesSystem>();
            var updates = 0;
            notes.UserNotesUpdated += () => updates++;
            var older = new UserNote { Text = "older", CreationTime = new DateTime(2025, 5, 1) };
            var newer = new UserNote { Text = "newer", CreationTime = new DateTime(2026, 1, 1) };
            notes.SaveUserNote(older);
            notes.SaveUserNote(newer);
            // Listed by CreationTime, newest first, though the older note was saved first.
            Assert.Equal(new[] { "newer", "older" }, notes.GetUserNotes().Select(n => n.Text));
            // The save set older.ID, so the note can be fetched back by it.
            Assert.Equal("older", notes.GetUserNote(older.ID).Text);

            notes.DeleteUserNote(newer);
            Assert.Equal(new[] { "older" }, notes.GetUserNotes().Select(n => n.Text));
            // Three events: one for each save and one for the delete.
            Assert.Equal(3, updates);
        }
    }
}
