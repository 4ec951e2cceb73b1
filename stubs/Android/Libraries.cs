// Stand-ins for the Android libraries that the app uses: the support ViewPager and
// FragmentStatePagerAdapter, ViewPagerIndicator's CirclePageIndicator, the Google Analytics tracker,
// HockeyApp, AlertCenter and the AppsFlyer SDK (these record what they are given), and Google Play
// Services answering GCM registrations and delivering pushes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        internal abstract Android.Views.View Page(ViewPager pager, int position);
    }

    // Keeps the current page and its neighbours created, as the real pager's offscreen limit of 1.
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _current;
        readonly Dictionary<int, Android.Views.View> _pages = new Dictionary<int, Android.Views.View>();

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set { _adapter = value; _current = 0; _pages.Clear(); Children.Clear(); Populate(); }
        }

        public int CurrentItem => _current;

        /// <summary>
        /// smoothScroll is ignored and the page switches at once; the real ViewPager animates the
        /// change when it is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null) return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item == _current) return;
            _current = item;
            Populate();
        }

        /// <summary>
        /// Pages are only ever added, so a page stays in Children once made; the real ViewPager
        /// destroys pages that fall outside its offscreen limit.
        /// </summary>
        void Populate()
        {
            for (var i = Math.Max(0, _current - 1); _adapter != null && i <= Math.Min(_adapter.Count - 1, _current + 1); i++)
                if (!_pages.ContainsKey(i)) Children.Add(_pages[i] = _adapter.Page(this, i));
        }

        internal override IEnumerable<Android.Views.View> Shown => _pages.TryGetValue(_current, out var page) ? new[] { page } : new Android.Views.View[0];

        internal override string Describe() => _adapter == null ? null : "page " + _current + " (pages 0-" + (_adapter.Count - 1) + ")";

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V13.App
{
    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager _fm;

        protected FragmentStatePagerAdapter(FragmentManager fm) { _fm = fm; }

        public abstract Fragment GetItem(int position);

        internal override Android.Views.View Page(Android.Support.V4.View.ViewPager pager, int position)
        {
            var fragment = GetItem(position);
            fragment.Activity = _fm.Host;
            return fragment.OnCreateView(_fm.Host.LayoutInflater, pager, null);
        }
    }
}

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    using Android.Support.V4.View;

    public interface IPageIndicator
    {
        void SetViewPager(ViewPager view);
    }

    public class CirclePageIndicator : Android.Views.View, IPageIndicator
    {
        ViewPager _pager;

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetViewPager(ViewPager view)
        {
            if (view.Adapter == null) throw new InvalidOperationException("ViewPager does not have adapter instance.");
            _pager = view;
        }

        internal override string Describe() =>
            _pager == null ? null : string.Concat(Enumerable.Range(0, _pager.Adapter.Count).Select(i => i == _pager.CurrentItem ? '*' : 'o'));
    }
}

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics Instance = new GoogleAnalytics();
        public static GoogleAnalytics GetInstance(Context context) => Instance;
        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public class Tracker : Java.Lang.Object
    {
        readonly string _trackingId;
        string _screen;

        internal Tracker(string trackingId) { _trackingId = trackingId; }

        public void SetScreenName(string screenName) { _screen = screenName; }

        /// <summary>
        /// The hit is recorded, not dispatched to Google Analytics as the real tracker does; the
        /// tracking ID and last screen name are merged in as &amp;tid and &amp;cd.
        /// </summary>
        public void Send(IDictionary<string, string> hit)
        {
            var all = new Dictionary<string, string>(hit) { ["&tid"] = _trackingId };
            if (_screen != null) all["&cd"] = _screen;
            ActivityThread.Record("analytics: " + string.Join(" ", all.Select(kv => kv.Key.TrimStart('&') + "=" + kv.Value)));
        }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public class HitBuilder<T> : Java.Lang.Object where T : HitBuilder<T>
    {
        readonly Dictionary<string, string> _hit = new Dictionary<string, string>();

        internal HitBuilder(string type) { _hit["&t"] = type; }

        internal T Set(string key, object value)
        {
            _hit[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            return (T)this;
        }

        public IDictionary<string, string> Build() => new Dictionary<string, string>(_hit);
    }

    public class AppViewBuilder : HitBuilder<AppViewBuilder>
    {
        public AppViewBuilder() : base("screenview") { }
    }

    public class EventBuilder : HitBuilder<EventBuilder>
    {
        public EventBuilder() : base("event") { }
        public EventBuilder SetCategory(string category) => Set("&ec", category);
        public EventBuilder SetAction(string action) => Set("&ea", action);
        public EventBuilder SetLabel(string label) => Set("&el", label);
        public EventBuilder SetValue(long value) => Set("&ev", value);
    }

    public class TimingBuilder : HitBuilder<TimingBuilder>
    {
        public TimingBuilder() : base("timing") { }
        public TimingBuilder SetCategory(string category) => Set("&utc", category);
        public TimingBuilder SetVariable(string variable) => Set("&utv", variable);
        public TimingBuilder SetLabel(string label) => Set("&utl", label);
        public TimingBuilder SetValue(long value) => Set("&utt", value);
    }

    public class ExceptionBuilder : HitBuilder<ExceptionBuilder>
    {
        public ExceptionBuilder() : base("exception") { }
        public ExceptionBuilder SetDescription(string description) => Set("&exd", description);
        public ExceptionBuilder SetFatal(bool fatal) => Set("&exf", fatal ? 1 : 0);
    }
}

namespace HockeyApp
{
    public static class Tracking
    {
        static readonly Dictionary<Activity, DateTime> Started = new Dictionary<Activity, DateTime>();

        public static void StartUsage(Activity activity) { lock (Started) Started[activity] = DateTime.UtcNow; }

        public static void StopUsage(Activity activity)
        {
            lock (Started)
                if (Started.Remove(activity, out var since))
                    ActivityThread.Record("hockeyapp: usage " + activity.GetType().Name + " " + (DateTime.UtcNow - since).TotalSeconds.ToString("0.0", CultureInfo.InvariantCulture) + " s");
        }
    }

    public abstract class CrashManagerListener : Java.Lang.Object
    {
        public virtual bool IgnoreDefaultHandler() => false;
        public virtual bool ShouldAutoUploadCrashes() => false;
    }

    // Sends the crash reports kept from earlier crashes, when the listener allows it.
    public static class CrashManager
    {
        public static void Register(Context context, string appId, CrashManagerListener listener)
        {
            ActivityThread.Record("hockeyapp: crash manager " + appId);
            var dir = Path.Combine(ActivityThread.DataDir, "files", "crashes");
            // With auto-upload off this returns silently, where HockeyApp's CrashManager asks the
            // user in a dialog; with it on, nothing is uploaded: each report's first line is
            // recorded and its file deleted.
            if (!listener.ShouldAutoUploadCrashes() || !Directory.Exists(dir)) return;
            foreach (var file in Directory.GetFiles(dir, "*.stacktrace"))
            {
                ActivityThread.Record("hockeyapp: crash report sent: " + File.ReadLines(file).First());
                File.Delete(file);
            }
        }
    }
}

namespace Xamarin.Controls
{
    public class AlertCenter
    {
        public static readonly AlertCenter Default = new AlertCenter();
        Context _context;

        public TimeSpan TimeToClose { get; set; } = TimeSpan.FromSeconds(5);

        public void Init(Context context) { _context = context; }

        public void PostMessage(string title, string message, int imageResource, Action onClick)
        {
            if (_context == null) throw new InvalidOperationException("AlertCenter.Init was not called");
            ActivityThread.Record("banner: " + (title == "" ? "" : title + ": ") + message + " [" + ActivityThread.Name(imageResource) + ", " + TimeToClose.TotalSeconds + " s]");
        }
    }
}

namespace Com.Appsflyer
{
    public interface IAppsFlyerConversionListener
    {
        void OnInstallConversionDataLoaded(IDictionary<string, string> data);
        void OnInstallConversionFailure(string error);
        void OnAppOpenAttribution(IDictionary<string, string> data);
        void OnAttributionFailure(string error);
    }

    // The install's uid and its first-launch attribution are kept in the SDK's own preferences; the
    // attribution comes from the store's install referrer, when one was broadcast.
    public static class AppsFlyerLib
    {
        static string _key;
        static IAppsFlyerConversionListener _listener;

        internal static string Referrer
        {
            set => Prefs().Edit().PutString("referrer", value).Commit();
        }

        static ISharedPreferences Prefs() => Application.Context.GetSharedPreferences("appsflyer-data", FileCreationMode.Private);

        public static void SetAppsFlyerKey(string key) { _key = key; }

        public static void RegisterConversionListener(Context context, IAppsFlyerConversionListener listener) { _listener = listener; }

        public static string GetAppsFlyerUID(Context context)
        {
            var uid = Prefs().GetString("uid", null);
            if (uid == null) Prefs().Edit().PutString("uid", uid = Guid.NewGuid().ToString()).Commit();
            return uid;
        }

        public static void SendTracking(Context context)
        {
            ActivityThread.Record("appsflyer: launch key=" + _key + " uid=" + GetAppsFlyerUID(context));
            if (Prefs().GetString("attributed", null) != null || _listener == null) return;
            Prefs().Edit().PutString("attributed", "1").Commit();
            var query = Uri.UnescapeDataString(Prefs().GetString("referrer", null) ?? "").Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            var data = new Dictionary<string, string> { ["af_status"] = query.Count == 0 ? "Organic" : "Non-organic", ["install_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") };
            if (query.TryGetValue("utm_source", out var source)) data["media_source"] = source;
            if (query.TryGetValue("utm_campaign", out var campaign)) data["campaign"] = campaign;
            var listener = _listener;
            ActivityThread.Ui.Post(_ => listener.OnInstallConversionDataLoaded(data), null);
        }
    }
}

namespace Android.Gms
{
    // Google Play Services' side of GCM: a REGISTER service intent is answered with a REGISTRATION
    // broadcast carrying a new registration_id; a push is a RECEIVE broadcast to the app.
    internal static class GooglePlayServices
    {
        internal const string Package = "com.google.android.gsf";

        internal static void Handle(Intent intent)
        {
            if (intent.Action != "com.google.android.c2dm.intent.REGISTER") return;
            var reply = new Intent("com.google.android.c2dm.intent.REGISTRATION").AddCategory(ActivityThread.Package);
            if (string.IsNullOrEmpty(intent.GetStringExtra("sender")) || !ActivityThread.Permissions.Contains("com.google.android.c2dm.permission.RECEIVE"))
                reply.PutExtra("error", "INVALID_SENDER");
            else
                reply.PutExtra("registration_id", Guid.NewGuid().ToString("N"));
            ActivityThread.Record("gcm: register " + intent.GetStringExtra("sender"));
            ActivityThread.SendBroadcast(reply);
        }

        internal static void Push(IDictionary<string, string> data)
        {
            var intent = new Intent("com.google.android.c2dm.intent.RECEIVE").AddCategory(ActivityThread.Package);
            foreach (var kv in data) intent.PutExtra(kv.Key, kv.Value);
            ActivityThread.SendBroadcast(intent);
        }
    }
}
