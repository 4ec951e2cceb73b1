/*
 * Keeps values as JSON strings in a private SharedPreferences file, serializing with
 * ServiceStack.Text on Set and deserializing on Get. Each Set and Remove commits synchronously,
 * which leaves Flush nothing to do.
 */
using System;
using Android.Content;
using Flamingo.Common.Settings;
using ServiceStack.Text;

namespace Flamingo.Droid
{
    public class KeyValueStorageAndroid : IKeyValueStorage
    {
        #region Private

        private Context _context;
        private readonly ISharedPreferences _preferences;
        /// <summary>
        /// Marker written when serialization yields null, so Get can tell it apart and return the
        /// default.
        /// </summary>
        private const string NULL = "!NULL";

        #endregion

        public KeyValueStorageAndroid(Context context)
        {
            _context = context;
            _preferences = _context.GetSharedPreferences("flamingo.preferences", FileCreationMode.Private);
        }

        #region IKeyValueStorage implementation

        public T Get<T>(string key, T defaultValue = default(T))
        {
            // A key that is absent comes back as an empty string and is treated like the marker.
            string value = _preferences.GetString(key, string.Empty);
            if (value == NULL || String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // A stored string that does not deserialize to T throws from here rather than falling
            // back to the default.
            return JsonSerializer.DeserializeFromString<T>(value);
        }

        public void Set<T>(string key, T value)
        {
            string serialized = JsonSerializer.SerializeToString(value);
            ISharedPreferencesEditor editor = _preferences.Edit();
            editor.PutString(key, serialized ?? NULL);
            editor.Commit();
        }

        public void Remove(string key)
        {
            ISharedPreferencesEditor editor = _preferences.Edit();
            editor.Remove(key);
            editor.Commit();
        }

        public void Flush()
        {
        }

        #endregion
    }
}
