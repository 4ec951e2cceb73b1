using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Flamingo.Common;
using Flamingo.Common.Facades;
using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Services.Messaging;
using Flamingo.Common.Settings;
using Flamingo.Common.Systems;
using Flamingo.Data.DAL;
using Xunit;

namespace Flamingo.Tests
{
    [Collection("server")]
    public class MessagingTests
    {
        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }

        [Fact]
        public async Task QueueRunsInOrderRetriesRunsAgainAfterALostSessionAndStartsAgainAfterAStop()
        {
            using (var app = new TestApp())
            {
                var server = FakeServer.Instance;
                var liveSession = "s2";
                server.Handle = (method, body) => method == "login" ? (server.Bodies("login").Count == 1 ? "E_BUSY" : "{\"session\":\"s2\"}")
                    : (string)body["session"] == liveSession ? "{}" : "E_SESSION_EXPIRED";
                app.Resolve<AppSettings>().InstallId = "install-1";
                app.Resolve<Session>().SessionId = "s1";
                var queue = app.Resolve<MessageQueue>();
                queue.Start();

                var order = new List<int>();
                var tries = 0;
                var first = queue.Send(async token => { await Task.Delay(100); order.Add(1); return 1; });
                var failing = queue.Send(async token => { await Task.Yield(); if (++tries == 1) throw new InvalidOperationException(); order.Add(2); return 2; });
                var third = queue.Send(async token => { await Task.Yield(); order.Add(3); return 3; });
                var sent = queue.Send(token => app.Resolve<MessagingService>().SendMessageAsync("15550001", "hi", token));

                Assert.Equal(new[] { 1, 2, 3 }, await Within(Task.WhenAll(first, failing, third)));
                Assert.Equal(new[] { 1, 2, 3 }, order);
                Assert.Equal(2, tries);
                await Within(sent);
                Assert.Equal(new[] { "sendMessage", "login", "sendMessage", "login", "sendMessage" }, server.Requests.Select(r => r.Item1));
                Assert.Equal("install-1", (string)server.Bodies("login")[1]["installId"]);
                Assert.Equal(new[] { "s1", "s1", "s2" }, server.Bodies("sendMessage").Select(b => (string)b["session"]));
                Assert.Equal("hi", (string)server.Bodies("sendMessage")[2]["messageText"]);

                var started = new TaskCompletionSource<bool>();
                var release = new TaskCompletionSource<int>();
                var running = queue.Send(async token => { started.SetResult(true); return await release.Task; });
                var waiting = queue.Send(async token => { await Task.Yield(); return 5; });
                await Within(started.Task);
                queue.Stop();
                queue.Start();
                await Task.Delay(200);
                Assert.True(waiting.IsCanceled);
                Assert.Equal(6, await Within(queue.Send(async token => { await Task.Yield(); return 6; })));
                release.SetResult(4);
                Assert.Equal(4, await Within(running));
            }
        }

        [Fact]
        public async Task KeysAreAskedOncePerNumberAndAgainAfterACancelledRequest()
        {
            using (var app = new TestApp())
            {
                var server = FakeServer.Instance;
                server.Handle = (method, body) => method == "getEncryptionKey" && server.Bodies(method).Count(b => (string)b["phone"] == "222") == 1
                    ? "E_NO_KEY" : method == "getEncryptionKey" ? "{\"key\":\"pub\"}" : "{}";
                app.Resolve<MessageQueue>().Start();
                var sender = app.Resolve<IMessageProcessingProvider>();

                sender.SendMessageEncrypted("111", "a");
                sender.SendMessageEncrypted("111", "b");
                await FakeServer.WaitFor(() => server.Bodies("sendMessage").Count == 2);
                Assert.Equal(new[] { "pub|a", "pub|b" }, server.Bodies("sendMessage").Select(b => (string)b["messageText"]).OrderBy(t => t));
                Assert.Single(server.Bodies("getEncryptionKey"));

                sender.SendMessageEncrypted("222", "c");
                var facade = (TestFacade)app.Resolve<RequestFacade>();
                await FakeServer.WaitFor(() => facade.Calls.Contains("unhandled"));
                Assert.Equal("pub", await Within(app.Resolve<EncryptionKeyProvider>().Get("222")));
                Assert.Equal(new[] { "111", "222", "222" }, server.Bodies("getEncryptionKey").Select(b => (string)b["phone"]));
                Assert.Equal(2, server.Bodies("sendMessage").Count);
            }
        }

        [Fact]
        public async Task LoadMessagesDecryptsStoresTellsAndRemovesThemFromTheServer()
        {
            using (var app = new TestApp())
            {
                var server = FakeServer.Instance;
                server.Handle = (method, body) => method == "saveEncryptionKey" ? "{\"success\":true}"
                    : method != "getAllMessages" ? "{}"
                    : "{\"messages\":[{\"phone\":\"15550001\",\"messages\":[" +
                        "{\"text\":\"pub|hello\",\"datetime\":\"1700000000\",\"type\":\"\"}," +
                        "{\"text\":\"not encrypted\",\"datetime\":\"1700000100\",\"type\":\"\"}]}," +
                        "{\"phone\":\"15550002\",\"messages\":[{\"text\":\"\",\"datetime\":\"1700000200\",\"type\":\"newInterest\"}]}]," +
                        "\"timestamp\":\"1700000300\"}";
                var messages = app.Resolve<MessagesSystem>();
                var updated = 0;
                messages.MessagesUpdated += () => updated++;

                Assert.True(await messages.CreateCryptographicKeyPair(default));
                Assert.Equal("pub", (string)server.Bodies("saveEncryptionKey")[0]["key"]);
                Assert.Equal("priv", app.Resolve<AppSettings>().PrivateCryptographicKey);

                await messages.LoadMessages();
                var data = app.Resolve<DataProvider>();
                Assert.Equal(2, data.GetMessagesCountByPhone(15550001));
                Assert.Equal("not encrypted", data.GetMessageByPhone(15550001).Message);
                data.DeleteMessage(data.GetMessageByPhone(15550001));
                Assert.Equal("hello", data.GetMessageByPhone(15550001).Message);
                Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc).ToLocalTime(), data.GetMessageByPhone(15550001).Time);
                Assert.True(data.GetMessageByPhone(15550002).Notification);
                Assert.Equal(new[] { "15550001", "15550002" }, app.Notified);
                Assert.Equal(1, updated);
                Assert.True(app.Resolve<RelationshipSystem>().GetContact("15550002").IsUnknownContact);
                Assert.Equal("1700000300", (string)server.Bodies("removeMessages")[0]["timestamp"]);
            }
        }

        [Fact]
        public async Task ARefusedConnectionIsReportedAsNoInternet()
        {
            var url = FakeServer.Instance.Url;
            Environment.SetEnvironmentVariable("FLAMINGO_SERVER_URL", "http://127.0.0.1:9");
            try
            {
                using (var app = new TestApp())
                {
                    var service = app.Resolve<MessagingService>();
                    await Assert.ThrowsAsync<WebException>(() => service.GetEncryptionKey("1"));
                    var facade = (TestFacade)app.Resolve<RequestFacade>();
                    await Assert.ThrowsAsync<OperationCanceledException>(() => facade.Execute(() => service.GetEncryptionKey("1"), default));
                    Assert.Equal(new[] { "internet" }, facade.Calls);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("FLAMINGO_SERVER_URL", url);
            }
        }
    }
}
