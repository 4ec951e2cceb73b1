// Stand-in for Mono.Android's views and widgets: layouts inflated from the app's Resources/layout XML
// (element name to view type, custom views by full name, @+id/x to the app's Resource.Id.x,
// @string/x), views and adapters, measuring, graphics and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Java.Lang;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Left = 3, Right = 5 }

    public enum WindowFeatures { ActionBar = 8 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int id) { ItemId = id; }
        public int ItemId { get; }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            var id = Attr(attrs, "id");
            if (id != null) Id = App.ActivityThread.Ref(id);
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        internal static string Attr(IAttributeSet attrs, string name) => attrs?.GetAttributeValue(App.ActivityThread.AndroidNs, name);

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public ViewStates Visibility { get; set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public IBinder WindowToken => (Context as Activity)?.Token;

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>
        /// Ignored here. Android repaints the view's background in the given color.
        /// </summary>
        public void SetBackgroundColor(Color color) { }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;

        // What the device prints for this view beside its id and type, or null.
        internal virtual string Describe() => null;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// The default size is 0 here. Android's default OnMeasure starts from the suggested
        /// minimum size, taken from the view's minimum width and height and its background.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec) =>
            MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => Children[index];
        public void AddView(View child) => Children.Add(child);
        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        // The children that are on screen.
        internal virtual IEnumerable<View> Shown => Children;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        static readonly Dictionary<int, XElement> Layouts = new Dictionary<int, XElement>();
        readonly Context _context;

        internal LayoutInflater(Context context) { _context = context; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XElement xml;
            lock (Layouts)
                if (!Layouts.TryGetValue(resource, out xml))
                    Layouts[resource] = xml = XElement.Load(App.ActivityThread.ResourceFile("layout", resource));
            var view = Create(xml);
            if (root == null || !attachToRoot) return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement element)
        {
            // Every element is taken as a view class, so include, merge and requestFocus tags fail
            // here as unknown classes. Android's inflater handles these tags itself.
            var view = (View)Activator.CreateInstance(ViewType(element.Name.LocalName), _context, new AttributeSet(element));
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }

        static Type ViewType(string name)
        {
            lock (Types)
            {
                if (Types.TryGetValue(name, out var type)) return type;
                var android = typeof(View).Assembly;
                type = name.Contains('.')
                    ? new[] { android, App.ActivityThread.App }.SelectMany(a => a.GetTypes()).FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                    : android.GetType("Android.Widget." + name) ?? android.GetType("Android.Views." + name);
                return Types[name] = type ?? throw new InvalidOperationException("Binary XML file: Error inflating class " + name);
            }
        }

        sealed class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XElement _element;
            internal AttributeSet(XElement element) { _element = element; }
            public string GetAttributeValue(string namespaceURI, string name) => (string)_element.Attribute(XName.Get(name, namespaceURI));
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var shown = App.ActivityThread.KeyboardShown;
            App.ActivityThread.KeyboardShown = false;
            return shown;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
    }

    public class TextView : View
    {
        string _text;

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _text = App.ActivityThread.Text(Attr(attrs, "text")) ?? "";
            Hint = App.ActivityThread.Text(Attr(attrs, "hint"));
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(_text));
            }
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }

        /// <summary>
        /// Ignored here. Android redraws the text in the given color.
        /// </summary>
        public void SetTextColor(Color color) { }

        internal override string Describe() => _text == "" && Hint != null ? "(" + Hint + ")" : "\"" + _text + "\"";
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var src = Attr(attrs, "src");
            if (src != null) SetImageResource(App.ActivityThread.Ref(src));
        }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) =>
            Drawable = new BitmapDrawable(BitmapFactory.DecodeFile(App.ActivityThread.ResourceFile("drawable", resId)));

        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
        public void SetImageBitmap(Bitmap bitmap) { Drawable = bitmap == null ? null : new BitmapDrawable(bitmap); }

        internal override string Describe() => Drawable == null ? null : "[" + Drawable + "]";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Max = int.Parse(Attr(attrs, "max") ?? "100");
        }

        /// <summary>
        /// Kept as set here. Android's ProgressBar clamps the progress to the range from 0 to Max.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; }

        internal override string Describe() => Progress + "/" + Max;
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    // The rows are laid out on the UI thread when the adapter is set and after each change, each
    // position handing its earlier view back for reuse.
    public class AdapterView : ViewGroup
    {
        IListAdapter _adapter;

        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public IListAdapter Adapter
        {
            set
            {
                if (_adapter is BaseAdapter old) old.Changed -= RequestLayout;
                _adapter = value;
                if (value is BaseAdapter adapter) adapter.Changed += RequestLayout;
                RequestLayout();
            }
        }

        void RequestLayout() => App.ActivityThread.Ui.Post(_ => Layout(), null);

        void Layout()
        {
            var old = Children.ToList();
            Children.Clear();
            // A view is made for every position, not only for the rows that fit on screen as in
            // Android's ListView.
            for (var i = 0; _adapter != null && i < _adapter.Count; i++)
                Children.Add(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }

        internal bool PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
            return ItemClick != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position) { Position = position; }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IFilterable
    {
        Filter Filter { get; }
    }

    // Filters on a worker thread and publishes the results on the UI thread.
    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(ICharSequence constraint);
        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public void InvokeFilter(string text)
        {
            var ui = App.ActivityThread.Ui;
            var constraint = new Java.Lang.String(text);
            // Each call starts its own task, so runs can overlap and publish in any order.
            // Android's Filter handles requests one at a time on one worker thread and drops a
            // pending request when a newer one comes.
            Task.Run(() =>
            {
                var results = PerformFiltering(constraint);
                ui.Post(_ => PublishResults(constraint, results), null);
            });
        }

        public class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs(IEnumerable<char> text) { Text = text; }

        public IEnumerable<char> Text { get; }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceURI, string name);
    }

    public static class Log
    {
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        static int Write(string priority, string tag, string msg)
        {
            App.ActivityThread.Record("log: " + priority + "/" + tag + ": " + msg);
            return msg.Length;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R, G, B, A;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color ParseColor(string colorString)
        {
            // Only hex digits are read here. Android's ParseColor also accepts color names such as
            // red, and throws IllegalArgumentException on text it cannot parse.
            var hex = colorString.TrimStart('#');
            var v = Convert.ToUInt32(hex, 16);
            return new Color((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, hex.Length == 8 ? (int)(v >> 24) : 255);
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height, string name) { Width = width; Height = height; Name = name; }
        public int Width { get; }
        public int Height { get; }
        internal readonly string Name;
    }

    // Reads the size of a PNG from its header; data that isn't a PNG decodes to null.
    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Decode(data, offset, length, "bitmap");

        public static Bitmap DecodeStream(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return DecodeByteArray(buffer.ToArray(), 0, (int)buffer.Length);
        }

        internal static Bitmap DecodeFile(string path)
        {
            var data = File.ReadAllBytes(path);
            return Decode(data, 0, data.Length, Path.GetFileNameWithoutExtension(path));
        }

        static Bitmap Decode(byte[] d, int o, int length, string name)
        {
            // Only the width and height in the header are read, and no pixels are decoded.
            // Android's BitmapFactory also decodes JPEG, GIF, WebP and BMP data.
            if (length < 24 || d[o] != 0x89 || d[o + 1] != (byte)'P' || d[o + 2] != (byte)'N' || d[o + 3] != (byte)'G') return null;
            int Int(int at) => d[o + at] << 24 | d[o + at + 1] << 16 | d[o + at + 2] << 8 | d[o + at + 3];
            return new Bitmap(Int(16), Int(20), name);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public abstract int IntrinsicWidth { get; }
        public abstract int IntrinsicHeight { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap)); }
        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap.Width;
        public override int IntrinsicHeight => Bitmap.Height;
        public override string ToString() => Bitmap.Name + " " + Bitmap.Width + "x" + Bitmap.Height;
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}
