// Stand-in for the Android system side of the device: the app's one UI thread, the activity stack with
// its lifecycle, services, broadcasts dispatched by the receivers' IntentFilter attributes, the
// manifest and resources of the app's output folder, and the device's data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    internal sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        internal int Pending;
        internal long LastTick = Environment.TickCount64;

        internal Looper()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    // An exception from a posted action is recorded as a crash, and the loop goes
                    // on with the next action. On Android, an uncaught exception on the main
                    // thread ends the app's process.
                    try { action(); }
                    catch (Exception e) { ActivityThread.Crash(e); }
                    finally { LastTick = Environment.TickCount64; Interlocked.Decrement(ref Pending); }
                }
            }) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        internal bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref Pending);
            LastTick = Environment.TickCount64;
            _queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        internal void Run(Action action) { if (IsCurrent) action(); else Post(_ => action(), null); }
    }

    // Work off the UI thread (services): an exception that escapes, also from an async void method,
    // is the app's crash, recorded instead of ending the device.
    internal sealed class WorkerContext : SynchronizationContext
    {
        static readonly WorkerContext Instance = new WorkerContext();

        public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ => Run(() => d(state)));

        internal static void Run(Action action)
        {
            var old = Current;
            SetSynchronizationContext(Instance);
            try { action(); }
            catch (Exception e) { ActivityThread.Crash(e); }
            finally { SetSynchronizationContext(old); }
        }
    }

    internal static class ActivityThread
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static Assembly App;
        internal static string AppDir, DataDir, Package, VersionName, AppLabel;
        internal static HashSet<string> Permissions;
        internal static Looper Ui;
        internal static Application Application;
        internal static Java.Util.Locale Locale;
        internal static bool KeyboardShown;
        internal static readonly List<Activity> Stack = new List<Activity>();
        static readonly List<string> Events = new List<string>();
        static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        static readonly Dictionary<string, Dictionary<string, int>> Ids = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        static readonly HashSet<string> Styles = new HashSet<string>();
        static readonly Dictionary<string, Java.Lang.Object> SystemServices = new Dictionary<string, Java.Lang.Object>();

        internal static void Boot(Assembly app, string appDir, string dataDir)
        {
            App = app; AppDir = appDir; DataDir = Directory.CreateDirectory(dataDir).FullName;
            // The locale is fixed at en-US here. Android takes it from the device's configuration.
            Locale = new Java.Util.Locale("en", "US");
            var resource = app.GetType(app.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>().FullName, true);
            foreach (var kind in resource.GetNestedTypes())
            {
                var map = Ids[kind.Name.ToLowerInvariant()] = new Dictionary<string, int>();
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    Names[map[f.Name] = (int)f.GetValue(null)] = f.Name;
            }
            // Only the unqualified values folder is read, so qualified folders such as values-de
            // are never used. Android picks among them by the device's configuration.
            foreach (var file in Directory.GetFiles(Path.Combine(appDir, "Resources", "values"), "*.xml"))
                foreach (var e in XElement.Load(file).Elements())
                    if (e.Name == "string") Strings[(string)e.Attribute("name")] = Unescape(e.Value);
                    else if (e.Name == "style") Styles.Add((string)e.Attribute("name"));
            var text = File.ReadAllText(Path.Combine(appDir, "Properties", "AndroidManifest.xml"));
            Package = (string)XElement.Parse(text).Attribute("package");
            var manifest = XElement.Parse(text.Replace("@PACKAGE_NAME@", Package));
            VersionName = (string)manifest.Attribute(XName.Get("versionName", AndroidNs));
            Permissions = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(XName.Get("name", AndroidNs))).ToHashSet();
            AppLabel = Text((string)manifest.Element("application")?.Attribute(XName.Get("label", AndroidNs)) ?? Package);
            Ui = new Looper();
            Ui.Send(_ =>
            {
                Application.Context = Application = new Application();
                Application.SynchronizationContext = Ui;
            }, null);
        }

        static string Unescape(string s) => s.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");

        internal static void Record(string line) { lock (Events) Events.Add(line); }

        internal static string[] TakeEvents() { lock (Events) { var all = Events.ToArray(); Events.Clear(); return all; } }

        // The app's crash: recorded, and kept for HockeyApp's CrashManager to send on its next register.
        internal static void Crash(Exception e)
        {
            Record("crash: " + e);
            var dir = Directory.CreateDirectory(Path.Combine(DataDir, "files", "crashes")).FullName;
            File.WriteAllText(Path.Combine(dir, Guid.NewGuid().ToString("N") + ".stacktrace"), e.ToString());
        }

        internal static void Enforce(string permission)
        {
            if (!Permissions.Contains(permission))
                throw new Java.Lang.SecurityException("Permission Denial: requires " + permission);
        }

        // A resource reference as layouts and the manifest write it: @+id/x, @id/x, @string/x, @drawable/x.
        internal static int Ref(string value)
        {
            var parts = value.TrimStart('@').TrimStart('+').Split('/');
            return Id(parts[0], parts[1]);
        }

        internal static int Id(string kind, string name) =>
            Ids.TryGetValue(kind, out var map) && map.TryGetValue(name.Replace('.', '_'), out var id) ? id
                : throw new Resources.NotFoundException("No resource " + kind + "/" + name + " in the app's Resource class");

        internal static string Name(int id) => Names.TryGetValue(id, out var n) ? n : null;

        internal static string GetString(int id) =>
            Name(id) is string n && Strings.TryGetValue(n, out var s) ? s : throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));

        internal static string Text(string value) => value != null && value.StartsWith("@string/") ? GetString(Ref(value)) : value;

        internal static string ResourceFile(string folder, int id)
        {
            var dir = Path.Combine(AppDir, "Resources", folder);
            var name = Name(id);
            var file = name == null || !Directory.Exists(dir) ? null
                : Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " not in Resources/" + folder);
        }

        internal static Java.Lang.Object SystemService(string name)
        {
            lock (SystemServices)
            {
                if (!SystemServices.TryGetValue(name, out var service))
                    SystemServices[name] = service = name switch
                    {
                        Context.NotificationService => new NotificationManager(),
                        Context.TelephonyService => new Android.Telephony.TelephonyManager(),
                        Context.WifiService => new Android.Net.Wifi.WifiManager(),
                        Context.VibratorService => new Vibrator(),
                        Context.AudioService => new Android.Media.AudioManager(),
                        Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        _ => null,
                    };
                return service;
            }
        }

        internal static Activity Top => Stack.LastOrDefault();

        internal static void StartActivity(Intent intent) => Ui.Post(_ => Launch(intent), null);

        internal static void LaunchMain()
        {
            var main = App.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Launch(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetClass(Application, main).SetFlags(ActivityFlags.NewTask));
        }

        static void Launch(Intent intent)
        {
            var type = intent.Component;
            // An implicit intent is not matched against any activity's intent filters here. An
            // http view intent is only recorded, and any other throws. Android resolves implicit
            // intents through the filters of installed activities, the app's own included.
            if (type == null)
            {
                if (intent.Action == Intent.ActionView && intent.Data?.ToString().StartsWith("http") == true)
                    Record("browser: " + intent.Data);
                else throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " }");
                return;
            }
            var attr = type.GetCustomAttribute<ActivityAttribute>(false)
                ?? throw new ActivityNotFoundException("Unable to find explicit activity class " + type + "; have you declared this activity in your AndroidManifest.xml?");
            if (attr.Theme != null && !Styles.Contains(attr.Theme.Replace("@style/", "")))
                throw new Resources.NotFoundException("No style " + attr.Theme + " in Resources/values");
            var below = Stack.ToList();
            var clear = (intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0;
            Top?.Pause();
            KeyboardShown = false;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Attach(attr, Text(attr.Label) ?? AppLabel);
            Stack.Add(activity);
            activity.Create();
            if (activity.Finishing) return;
            activity.StartAndResume();
            foreach (var a in below.Where(a => Stack.Contains(a)))
            {
                if (clear) { a.Stop(); Destroy(a); }
                else if (a == below.Last()) a.Stop();
            }
        }

        internal static void Finish(Activity activity)
        {
            if (activity.Finishing) return;
            activity.Finishing = true;
            Ui.Post(_ =>
            {
                if (!Stack.Contains(activity)) return;
                var wasTop = activity == Top;
                activity.Pause();
                Stack.Remove(activity);
                if (wasTop) Top?.StartAndResume();
                activity.Stop();
                Destroy(activity);
            }, null);
        }

        internal static void Destroy(Activity activity)
        {
            Stack.Remove(activity);
            activity.Destroy();
        }

        internal static void Background() { Top?.Pause(); Top?.Stop(); }

        internal static void Foreground() { if (Top == null) LaunchMain(); else Top.StartAndResume(); }

        internal static void StartService(Intent intent)
        {
            if (intent.Package == Android.Gms.GooglePlayServices.Package) { Android.Gms.GooglePlayServices.Handle(intent); return; }
            var type = intent.Component ?? throw new ArgumentException("Service Intent must be explicit");
            if (type.GetCustomAttribute<ServiceAttribute>() == null)
            {
                Record("log: W/ActivityManager: Unable to start service " + type.FullName + ": not found");
                return;
            }
            Ui.Post(_ =>
            {
                if (!Services.TryGetValue(type, out var service))
                    Services[type] = service = (Service)Activator.CreateInstance(type);
                service.Start(intent);
            }, null);
        }

        internal static void SendBroadcast(Intent intent)
        {
            if (intent.Action == "com.android.vending.INSTALL_REFERRER")
                Com.Appsflyer.AppsFlyerLib.Referrer = intent.GetStringExtra("referrer");
            // Receivers are matched on action and categories only. Android also tests the intent's
            // data and type against each filter.
            var receivers = App.GetTypes().Where(t => t.IsSubclassOf(typeof(BroadcastReceiver)) && !t.IsAbstract
                && (intent.Component == t || intent.Component == null && t.GetCustomAttributes<IntentFilterAttribute>().Any(f =>
                    f.Actions.Contains(intent.Action) && intent.Categories.All(c => (f.Categories ?? new string[0]).Select(x => x.Replace("@PACKAGE_NAME@", Package)).Contains(c)))));
            foreach (var type in receivers)
                Ui.Post(_ => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application, intent), null);
        }
    }
}
