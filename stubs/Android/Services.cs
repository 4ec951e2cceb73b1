// Stand-in for Mono.Android's system services: the device's address book behind ContentResolver
// (ContactsContract), telephony, wifi, sound (recorded), and Android.Net.Uri.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.Database;
using Android.Provider;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _value;
        Uri(string value) { _value = value; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri._value.TrimEnd('/') + "/" + pathSegment);
        public override string ToString() => _value;
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        public string MacAddress => "02:00:00:00:00:00";
    }

    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo
        {
            get { ActivityThread.Enforce("android.permission.ACCESS_WIFI_STATE"); return new WifiInfo(); }
        }
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1 }

    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// Always Gsm here; the real TelephonyManager reports the device's radio, which is None on
        /// a device without telephony.
        /// </summary>
        public PhoneType PhoneType => PhoneType.Gsm;
    }
}

namespace Android.Media
{
    public enum Stream { Notification = 5 }

    public class AudioManager : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 5 of 7 for any stream; the real AudioManager reads the device's volumes for
        /// that stream.
        /// </summary>
        public int GetStreamVolume(Stream streamType) => 5;
        public int GetStreamMaxVolume(Stream streamType) => 7;
    }

    public class SoundPool : Java.Lang.Object
    {
        readonly List<string> _sounds = new List<string>();

        public SoundPool(int maxStreams, Stream streamType, int srcQuality) { }

        public int Load(Android.Content.Context context, int resId, int priority)
        {
            _sounds.Add(Path.GetFileName(ActivityThread.ResourceFile("raw", resId)));
            return _sounds.Count;
        }

        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (soundID < 1 || soundID > _sounds.Count) return 0;
            // Nothing plays, and rightVolume, loop and rate are ignored; the real SoundPool plays
            // the sample and returns a new stream ID, not the sound ID.
            ActivityThread.Record("sound: " + _sounds[soundID - 1] + " volume " + leftVolume.ToString("0.00"));
            return soundID;
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        bool MoveToNext();
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        byte[] GetBlob(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
    }

    internal sealed class Cursor : Java.Lang.Object, ICursor
    {
        readonly List<object[]> _rows;
        int _position = -1;
        internal Cursor(List<object[]> rows) { _rows = rows; }
        public bool MoveToFirst() => (_position = 0) < _rows.Count;
        public bool MoveToNext() => ++_position < _rows.Count;
        public string GetString(int columnIndex) => _rows[_position][columnIndex]?.ToString();
        public int GetInt(int columnIndex) => Convert.ToInt32(_rows[_position][columnIndex]);
        public byte[] GetBlob(int columnIndex) => (byte[])_rows[_position][columnIndex];
        public bool IsNull(int columnIndex) => _rows[_position][columnIndex] == null;
        public void Close() { }
    }
}

namespace Android.Provider
{
    public enum PhoneDataKind { Custom = 0, Home = 1, Mobile = 2, Work = 3, FaxWork = 4, FaxHome = 5, Pager = 6, Other = 7 }

    public static class ContactsContract
    {
        public static class Contacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/contacts");

            public static class Photo
            {
                public const string ContentDirectory = "photo", DisplayPhotoContentDirectory = "display_photo";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");
                public const string Number = "data1";

                public static class InterfaceConsts
                {
                    public const string ContactId = "contact_id", DisplayName = "display_name", PhotoId = "photo_id", Type = "data2", Label = "data3";
                }

                /// <summary>
                /// res is unused and the enum name is returned, so FaxWork gives "FaxWork"; the
                /// real method returns a localized label, and "Custom" when a Custom label is
                /// empty.
                /// </summary>
                public static string GetTypeLabel(Resources res, PhoneDataKind type, string label) =>
                    type == PhoneDataKind.Custom ? label : type.ToString();
            }
        }

        // The device's address book: DIR/contacts.txt, one phone a line (ID|NAME|NUMBER|LABEL), and a
        // contact's photo in DIR/contact_photos/ID.
        internal static void Add(string line)
        {
            var f = line.Split('|');
            if (f.Length < 4 || f.Take(3).Any(string.IsNullOrWhiteSpace) || f[0].Any(c => !char.IsDigit(c)))
                throw new ArgumentException("contact ID|NAME|NUMBER|LABEL[|PHOTO], ID a number");
            File.AppendAllLines(Path.Combine(ActivityThread.DataDir, "contacts.txt"), new[] { string.Join("|", f.Take(4)) });
            if (f.Length > 4)
                File.Copy(f[4], Path.Combine(Directory.CreateDirectory(Path.Combine(ActivityThread.DataDir, "contact_photos")).FullName, f[0]), true);
        }

        internal static IEnumerable<Dictionary<string, object>> Phones()
        {
            var file = Path.Combine(ActivityThread.DataDir, "contacts.txt");
            foreach (var f in File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('|')) : Enumerable.Empty<string[]>())
            {
                var kind = Enum.TryParse<PhoneDataKind>(f[3], true, out var k) ? k : PhoneDataKind.Custom;
                yield return new Dictionary<string, object>
                {
                    ["contact_id"] = f[0], ["display_name"] = f[1], ["photo_id"] = Photo(f[0]) == null ? null : f[0],
                    ["data1"] = f[2], ["data2"] = (int)kind, ["data3"] = kind == PhoneDataKind.Custom ? f[3] : null,
                };
            }
        }

        internal static byte[] Photo(string id)
        {
            var file = Path.Combine(ActivityThread.DataDir, "contact_photos", id);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }
}

namespace Android.Content
{
    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.WithAppendedPath(contentUri, id.ToString());
    }

    public class ContentResolver : Java.Lang.Object
    {
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            ActivityThread.Enforce("android.permission.READ_CONTACTS");
            var u = uri.ToString();
            // selection, selectionArgs and sortOrder are ignored and a null projection throws; a
            // real ContentResolver filters, sorts and returns all columns for null.
            if (u == ContactsContract.CommonDataKinds.Phone.ContentUri.ToString())
                return new Cursor(ContactsContract.Phones().Select(row => projection.Select(c => row[c]).ToArray()).ToList());
            var photo = PhotoOf(u, ContactsContract.Contacts.Photo.ContentDirectory);
            return new Cursor(photo == null ? new List<object[]>() : new List<object[]> { projection.Select(c => c == "data15" ? (object)photo : null).ToArray() });
        }

        public AssetFileDescriptor OpenAssetFileDescriptor(Android.Net.Uri uri, string mode)
        {
            ActivityThread.Enforce("android.permission.READ_CONTACTS");
            return new AssetFileDescriptor(PhotoOf(uri.ToString(), ContactsContract.Contacts.Photo.DisplayPhotoContentDirectory)
                ?? throw new FileNotFoundException("No photo: " + uri));
        }

        static byte[] PhotoOf(string uri, string directory)
        {
            var prefix = ContactsContract.Contacts.ContentUri + "/";
            if (!uri.StartsWith(prefix) || !uri.EndsWith("/" + directory)) throw new ArgumentException("Unknown URI " + uri);
            return ContactsContract.Photo(uri.Substring(prefix.Length, uri.Length - prefix.Length - directory.Length - 1));
        }
    }
}
