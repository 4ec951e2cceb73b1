/*
 * Builds the harness the other tests share. FakeServer is a single process-wide instance. Its
 * constructor takes a port from ServerProcess.FreePort, starts an HttpListener and publishes the
 * address through FLAMINGO_SERVER_URL. It then loops in a background task, logging each request's
 * last URL segment and JSON body and answering with whatever the current Handle returns. TestApp
 * subclasses Bootstrapper and registers itself as settings store, contacts source and notification
 * sink, plus a file-based FlamingoDB, TestFacade and TestEncryption, so real systems run over
 * fakes tests can inspect. Passing a previous TestApp reuses its database path, settings and
 * contacts, letting a test restart the app over the same stored state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Flamingo.Common;
using Flamingo.Common.Contacts;
using Flamingo.Common.Device;
using Flamingo.Common.Facades;
using Flamingo.Common.MessageProcessing;
using Flamingo.Common.Notifications;
using Flamingo.Common.Settings;
using Flamingo.Data.DL;
using Funq;
using Newtonsoft.Json.Linq;
using SQLite.Net;
using Xunit;

namespace Flamingo.Tests
{
    /// <summary>
    /// A loopback HTTP server that the client's services reach through FLAMINGO_SERVER_URL; each
    /// test sets how it answers (a reply starting with E_ goes out as HTTP 400).
    /// </summary>
    public class FakeServer
    {
        /// <summary>
        /// Created once per process; the listener and the environment variable stay in place from
        /// then on.
        /// </summary>
        public static readonly FakeServer Instance = new FakeServer();
        /// <summary>
        /// The listener loop appends from a background thread, so reads take a lock on this list.
        /// </summary>
        public readonly List<Tuple<string, JObject>> Requests = new List<Tuple<string, JObject>>();
        /// <summary>
        /// Tests replace this to answer by method name and parsed body; the default answers every
        /// call with an empty object.
        /// </summary>
        public Func<string, JObject, string> Handle = (method, body) => "{}";
        public readonly string Url;

        private FakeServer()
        {
            Url = "http://127.0.0.1:" + ServerProcess.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // Client services find the server through this variable.
            Environment.SetEnvironmentVariable("FLAMINGO_SERVER_URL", Url);
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    // The method is the last path segment, so a request to …/register is logged as
                    // "register".
                    var method = context.Request.Url.Segments.Last();
                    var body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                    lock (Requests)
                    {
                        Requests.Add(Tuple.Create(method, body));
                    }
                    var reply = Handle(method, body);
                    // A reply starting with E_ is sent as HTTP 400 so the client treats it as a
                    // server error; the reply text is the body either way.
                    context.Response.StatusCode = reply.StartsWith("E_") ? 400 : 200;
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public List<JObject> Bodies(string method)
        {
            lock (Requests)
            {
                return Requests.Where(r => r.Item1 == method).Select(r => r.Item2).ToList();
            }
        }

        /// <summary>
        /// Polls up to 200 times, 50 ms apart, about ten seconds, then asserts once more so a
        /// condition that never holds fails the test.
        /// </summary>
        public static async Task WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }
    }

    /// <summary>
    /// Declares the collection name only, with no fixture; tests that join it do not run in
    /// parallel with each other.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection
    {
    }

    /// <summary>
    /// The shared Bootstrapper with in-memory settings, a SQLite file and recording fakes.
    /// </summary>
    public class TestApp : Bootstrapper, IKeyValueStorage, IContactsProvider, ILocalNotificationProvider, IDisposable
    {
        /// <summary>
        /// Set by the FlamingoDB factory when the container creates the database, so Dispose can
        /// close it; stays null if no database was made.
        /// </summary>
        private SQLiteConnection _connection;
        public readonly string DbPath;
        public readonly Dictionary<string, object> Settings;
        public readonly List<Contact> Contacts;
        public readonly List<string> Notified = new List<string>();

        public TestApp(TestApp previous = null)
        {
            FakeServer.Instance.Requests.Clear();
            // Reusing the previous app's path, settings and contacts carries stored state over;
            // without one, a new temp file and empty collections are used.
            DbPath = previous?.DbPath ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
            Settings = previous?.Settings ?? new Dictionary<string, object>();
            Contacts = previous?.Contacts ?? new List<Contact>();
            Initialize();
        }

        protected override void PlatformInitialize(Container container)
        {
            // This instance serves three interfaces, and device info is registered as null.
            container.Register<IKeyValueStorage>(this);
            container.Register<IContactsProvider>(this);
            container.Register<ILocalNotificationProvider>(this);
            container.Register((IDeviceInfo)null);
            // The factory stores the connection it opens so Dispose can close it before deleting
            // the file.
            container.Register(c => new FlamingoDB(_connection = new SQLiteConnection(DbPath)));
            // Execute's hooks become recording calls, still built over the container's AuthFacade.
            container.Register<RequestFacade>(c => new TestFacade(c.Resolve<AuthFacade>()));
            container.Register<MessageEncryptionProvider>(c => new TestEncryption(c.Resolve<AppSettings>()));
        }

        public void Dispose()
        {
            _connection?.Dispose();
            // The connection is closed first so the file is not still open when deleted.
            File.Delete(DbPath);
        }

        /// <summary>
        /// A missing key returns the default; a stored value of another type throws on the cast.
        /// </summary>
        public T Get<T>(string key, T defaultValue) => Settings.TryGetValue(key, out var value) ? (T)value : defaultValue;
        public void Set<T>(string key, T value) => Settings[key] = value;
        public void Remove(string key) => Settings.Remove(key);
        /// <summary>
        /// Nothing to write because settings live only in this dictionary.
        /// </summary>
        public void Flush() { }
        public IList<Contact> GetContacts() => Contacts;
        /// <summary>
        /// Phones are appended in the order given, so tests can see which numbers were notified.
        /// </summary>
        public void PresentIncomingMessageNotification(List<string> incomingPhones) => Notified.AddRange(incomingPhones);
        public void CancelAllLocalNotifications() { }
    }

    public class TestFacade : RequestFacade
    {
        /// <summary>
        /// Each hook appends one fixed word, and RulesTests compares these lists.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public TestFacade(AuthFacade authFacade) : base(authFacade)
        {
        }

        /// <summary>
        /// Both complete at once, so Execute goes straight to its retry.
        /// </summary>
        protected override Task Reconnect(CancellationToken cancellationToken) { Calls.Add("reconnect"); return Task.CompletedTask; }
        protected override Task Reinstall(CancellationToken cancellationToken) { Calls.Add("reinstall"); return Task.CompletedTask; }
        protected override void HandleNoInternetAccess() => Calls.Add("internet");
        protected override void HandleNotEnoughBalance() => Calls.Add("balance");
        protected override void HandleUnauthorizedAccess() => Calls.Add("unauthorized");
        protected override void LogUnhandledExcception(Exception ex) => Calls.Add("unhandled");
    }

    /// <summary>
    /// "pub|text" decrypts with the private key "priv"; anything else does not decrypt.
    /// </summary>
    public class TestEncryption : MessageEncryptionProvider
    {
        public TestEncryption(AppSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// A fixed pair, so whatever a peer encrypts with "pub" decrypts here once
        /// PrivateCryptographicKey holds "priv".
        /// </summary>
        public override Tuple<string, string> CreateKeyPair() => Tuple.Create("pub", "priv");
        public override string Encrypt(string publicKey, string message) => publicKey + "|" + message;
        /// <summary>
        /// "pub|hi" decrypts to "hi" only while the settings hold "priv"; any other input or key
        /// throws FormatException.
        /// </summary>
        public override string Decrypt(string message) =>
            Settings.PrivateCryptographicKey == "priv" && message.StartsWith("pub|") ? message.Substring(4) : throw new FormatException();
    }
}
