// Stand-in for the Java side of Mono.Android: Java.Lang.Object and the few Java classes that the app
// calls, each doing the plain work on .NET.
using System;
using System.Globalization;
using System.Linq;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        object[] _items;

        public static Object FromArray<T>(T[] value) => new Object { _items = value.Cast<object>().ToArray() };

        public T[] ToArray<T>() => _items.Cast<T>().ToArray();

        // No Java peer exists here, so there is no handle to release.
        public void Dispose() { }
    }

    public interface ICharSequence : IDisposable
    {
        int Length();
    }

    public class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public int Length() => _value.Length;
        public override string ToString() => _value;
    }

    public class SecurityException : System.Exception
    {
        public SecurityException(string message) : base(message) { }
    }
}

namespace Java.Net
{
    public static class URLDecoder
    {
        public static string Decode(string s, string enc) =>
            Uri.UnescapeDataString((s ?? throw new NullReferenceException("s is null")).Replace('+', ' '));
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country) { Language = language; Country = country; }
        public string Language { get; }
        public string Country { get; }

        public string DisplayCountry
        {
            get
            {
                try { return Country == "" ? "" : new RegionInfo(Country).EnglishName; }
                catch (ArgumentException) { return Country; }
            }
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { }

    // Names the app's Resource class, whose constants map resource names to ids.
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
