// Stand-in for Mono.Android's Android.App, Android.Content and Android.OS: contexts, activities with
// their lifecycle, fragments, services, intents, broadcast receivers, dialogs and notifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification", TelephonyService = "phone", WifiService = "wifi",
            VibratorService = "vibrator", AudioService = "audio", InputMethodService = "input_method";

        public Context ApplicationContext => App.ActivityThread.Application;
        public string PackageName => App.ActivityThread.Package;
        public PackageManager PackageManager { get; } = new PackageManager();
        public Resources Resources { get; } = new Resources();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(App.ActivityThread.DataDir, "files")).FullName);

        public string GetString(int resId) => App.ActivityThread.GetString(resId);
        public Java.Lang.Object GetSystemService(string name) => App.ActivityThread.SystemService(name);
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual void StartActivity(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.NewTask) == 0)
                throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            App.ActivityThread.StartActivity(intent);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public void StartService(Intent service) => App.ActivityThread.StartService(service);
    }

    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

    public enum FileCreationMode { Private = 0 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            ActionBootCompleted = "android.intent.action.BOOT_COMPLETED", CategoryLauncher = "android.intent.category.LAUNCHER";
        readonly Bundle _extras = new Bundle();
        internal readonly List<string> Categories = new List<string>();
        internal Type Component;
        internal string Package;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is ignored here and only the type is kept, while Android also takes the
        /// component's package from the context.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras.Map.Count == 0 ? null : _extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
        public Intent PutExtra(string name, string value) { _extras.Map[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { _extras.Map[name] = value; return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    // One XML file a name in the data folder's shared_prefs, as Android keeps them.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> All = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, string> _map;

        SharedPreferences(string file)
        {
            _file = file;
            _map = File.Exists(file) ? System.Xml.Linq.XElement.Load(file).Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        internal static SharedPreferences Get(string name)
        {
            lock (All)
            {
                if (!All.TryGetValue(name, out var p))
                    All[name] = p = new SharedPreferences(Path.Combine(App.ActivityThread.DataDir, "shared_prefs", name + ".xml"));
                return p;
            }
        }

        public string GetString(string key, string defValue) { lock (_map) return _map.TryGetValue(key, out var v) ? v : defValue; }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, string> _changes = new Dictionary<string, string>();
            internal Editor(SharedPreferences prefs) { _prefs = prefs; }
            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
            /// <summary>
            /// Last call wins per key in this stub, so a put followed by a remove of the same key
            /// removes it; Android applies all removals before any puts on commit.
            /// </summary>
            public ISharedPreferencesEditor Remove(string key) { _changes[key] = null; return this; }

            /// <summary>
            /// Writes the whole map at once and returns true; a failed write throws here, where
            /// Android's commit returns false.
            /// </summary>
            public bool Commit()
            {
                lock (_prefs._map)
                {
                    foreach (var c in _changes)
                        if (c.Value == null) _prefs._map.Remove(c.Key); else _prefs._map[c.Key] = c.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(_prefs._file));
                    new System.Xml.Linq.XElement("map", _prefs._map.Select(kv => new System.Xml.Linq.XElement("string", new System.Xml.Linq.XAttribute("name", kv.Key), kv.Value))).Save(_prefs._file);
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum PackageInfoFlags { Permissions = 0x1000 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public IList<string> RequestedPermissions { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Flags are ignored: RequestedPermissions is always filled, where Android fills it
            // only when permissions are requested. Only the app's own package and the one named by
            // GooglePlayServices.Package are known; any other name throws, unlike Android, which
            // finds any installed package.
            if (packageName == App.ActivityThread.Package)
                return new PackageInfo { VersionName = App.ActivityThread.VersionName, RequestedPermissions = App.ActivityThread.Permissions.ToList() };
            if (packageName == Android.Gms.GooglePlayServices.Package)
                return new PackageInfo { VersionName = "stand-in", RequestedPermissions = new List<string>() };
            throw new NameNotFoundException(packageName);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale => App.ActivityThread.Locale;
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        readonly byte[] _data;
        internal AssetFileDescriptor(byte[] data) { _data = data; }
        public Stream CreateInputStream() => new MemoryStream(_data, false);
    }
}

namespace Android.OS
{
    public interface IParcelable { }

    public interface IBinder { }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;
        /// <summary>
        /// A stored value of another type makes the cast throw here, while Android's getInt returns
        /// 0 for it.
        /// </summary>
        public int GetInt(string key) => Map.TryGetValue(key, out var v) ? (int)v : 0;
        public void PutInt(string key, int value) => Map[key] = value;
    }

    public static class Build
    {
        /// <summary>
        /// Fixed values, where Android reports the running device's model, maker and release.
        /// </summary>
        public static readonly string Model = "Stand-in Device", Manufacturer = "stubs";

        public static class VERSION
        {
            public static readonly string Release = "4.4.2";
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds)
        {
            // Records the call instead of vibrating.
            App.ActivityThread.Enforce("android.permission.VIBRATE");
            App.ActivityThread.Record("vibrate: " + milliseconds + " ms");
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    public class Application : Context
    {
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public static Context Context { get; internal set; }
        public static System.Threading.SynchronizationContext SynchronizationContext { get; internal set; }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) { foreach (var c in _callbacks.ToList()) call(c); }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal bool HomeEnabled;
        public void SetHomeButtonEnabled(bool enabled) { HomeEnabled = enabled; }
    }

    sealed class WindowToken : Java.Lang.Object, IBinder { }

    public class Activity : Context
    {
        enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
        State _state;
        internal ActivityAttribute Attr;
        internal bool Finishing;
        internal View Content;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal readonly IBinder Token = new WindowToken();

        public string Title { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public FragmentManager FragmentManager { get; }
        public View CurrentFocus { get; internal set; }
        public Android.Media.Stream VolumeControlStream { get; set; }
        public Application Application => ActivityThread.Application;
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        internal bool IsDestroyed => _state == State.Destroyed;
        internal bool IsResumed => _state == State.Resumed;

        public Activity() { FragmentManager = new FragmentManager(this); }

        internal void Attach(ActivityAttribute attr, string title) { Attr = attr; Title = title; }

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));

        /// <summary>
        /// Always passes a null bundle, so no saved state reaches OnCreate, unlike Android on
        /// re-creation.
        /// </summary>
        internal void Create() { _state = State.Created; OnCreate(null); }

        internal void StartAndResume()
        {
            if (_state == State.Created || _state == State.Stopped) { _state = State.Started; OnStart(); }
            if (_state != State.Resumed) { _state = State.Resumed; OnResume(); }
        }

        internal void Pause() { if (_state == State.Resumed) { _state = State.Paused; OnPause(); } }

        internal void Stop()
        {
            if (_state != State.Paused && _state != State.Started) return;
            _state = State.Stopped;
            OnStop();
            if (Attr.NoHistory && !Finishing) { Finishing = true; ActivityThread.Destroy(this); }
        }

        internal void Destroy()
        {
            if (_state == State.Destroyed) return;
            foreach (var d in Dialogs.ToList()) d.Dismiss();
            _state = State.Destroyed;
            OnDestroy();
        }

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void Finish() => ActivityThread.Finish(this);
        public override void StartActivity(Intent intent) => ActivityThread.StartActivity(intent);
        /// <summary>
        /// Always returns true without changing the window, while Android returns whether the
        /// feature is supported.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public void SetContentView(int layoutResID) { Content = LayoutInflater.Inflate(layoutResID, null); }
        public T FindViewById<T>(int id) where T : View => (T)Content?.Find(id);
        public void RunOnUiThread(Action action) => ActivityThread.Ui.Run(action);
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Host;
        internal FragmentManager(Activity host) { Host = host; }
    }

    public class Service : Context
    {
        internal virtual void Start(Intent intent) { }
    }

    // Intents are handled one at a time, in order, off the UI thread.
    public abstract class IntentService : Service
    {
        Task _last = Task.CompletedTask;

        /// <summary>
        /// The name is ignored; Android uses it to name the worker thread.
        /// </summary>
        protected IntentService(string name) { }

        protected abstract void OnHandleIntent(Intent intent);

        internal override void Start(Intent intent)
        {
            lock (this) _last = _last.ContinueWith(_ => WorkerContext.Run(() => OnHandleIntent(intent)));
        }
    }

    public enum PendingIntentFlags { }

    public class PendingIntent : Java.Lang.Object, IParcelable
    {
        PendingIntent() { }
        /// <summary>
        /// Each call returns a new object with all arguments ignored, while Android returns the
        /// same token for a matching request code and intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    [Flags]
    public enum NotificationFlags { AutoCancel = 16 }

    public class Notification : Java.Lang.Object
    {
        internal string ContentTitle, ContentText;

        public Notification(int icon, string tickerText) { Icon = icon; }

        public int Icon { get; set; }
        public Android.Net.Uri Sound { get; set; }
        public NotificationFlags Flags { get; set; }

        /// <summary>
        /// The pending intent is dropped, so tapping the notification has no target in this stub.
        /// </summary>
        public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
        {
            ContentTitle = contentTitle; ContentText = contentText;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal readonly SortedDictionary<int, Notification> Active = new SortedDictionary<int, Notification>();

        public void Notify(int id, Notification notification)
        {
            lock (Active) Active[id] = notification;
            var sound = notification.Sound?.ToString();
            if (sound != null && int.TryParse(sound.Substring(sound.LastIndexOf('/') + 1), out var raw))
                ActivityThread.Record("sound: " + Path.GetFileName(ActivityThread.ResourceFile("raw", raw)));
        }

        public void CancelAll() { lock (Active) Active.Clear(); }
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Activity Owner;
        internal bool Cancelable = true;

        internal Dialog(Context context) { Owner = context as Activity; }

        public void SetCancelable(bool flag) { Cancelable = flag; }

        public void Show()
        {
            if (Owner == null || Owner.IsDestroyed)
                throw new InvalidOperationException("Unable to add window -- token is not valid; is your activity running?");
            if (!Owner.Dialogs.Contains(this)) Owner.Dialogs.Add(this);
        }

        public void Dismiss() => Owner?.Dialogs.Remove(this);
    }

    public class AlertDialog : Dialog
    {
        internal string TitleText, Message, PositiveText;
        internal string[] Items;
        internal IListAdapter Adapter;
        internal EventHandler<DialogClickEventArgs> OnPositive, OnItem;

        protected AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) { Message = message; }

        internal void Click(int which)
        {
            Dismiss();
            (which < 0 ? OnPositive : OnItem)?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(ActivityThread.GetString(messageId));
            public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.PositiveText = text; _dialog.OnPositive = handler; return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items; _dialog.OnItem = handler; return this;
            }

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Adapter = adapter; _dialog.OnItem = handler; return this;
            }

            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
    }
}
