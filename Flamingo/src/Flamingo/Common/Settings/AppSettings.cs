/*
 * Persists app settings in an IKeyValueStorage, one entry per property. Each property's getter and
 * setter pass no key, so CallerMemberName fills in the property's own name; Balance, for example,
 * is stored under "Balance". Renaming a property therefore changes its key and leaves earlier
 * saved values behind.
 */
using System.Runtime.CompilerServices;

namespace Flamingo.Common.Settings
{
    public class AppSettings
    {
        readonly IKeyValueStorage _keyValueStorage;

        public AppSettings(IKeyValueStorage keyValueStorage)
        {
            _keyValueStorage = keyValueStorage;
        }

        public string Phone
        {
            get { return Get<string>(); }
            set { Set(value);
            }
        }

        public string InstallId
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string SessionId
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public long Balance
        {
            get { return Get(0L); }
            set { Set(value); }
        }

        public string DeviceToken
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool NeedToRegisterForRemoteNotifications
        {
            get { return Get(false); }
            set { Set(value); }
        }

        public bool CanSendLocalPushNotifications
        {
            // Passes true as the default, as CanPlaySounds and ShouldPerformPingButtonsShowcase
            // do; the other booleans pass false and Balance passes 0.
            get { return Get(true); }
            set { Set(value); }
        }

        public bool CanPlaySounds
        {
            get { return Get(true); }
            set { Set(value); }
        }

        public string CountryCode
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
            }
        }

        public string PrivateCryptographicKey
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string InstallReferrer
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool ShouldPerformPingButtonsShowcase
        {
            get { return Get(true); }
            set { Set(value); }
        }

        /// <summary>
        /// Every write is flushed at once, so each property assignment costs a storage flush.
        /// </summary>
        void Set(object value, [CallerMemberName]string key = null)
        {
            _keyValueStorage.Set(key, value);
            _keyValueStorage.Flush();
        }

        /// <summary>
        /// The default is handed to the storage's Get; string properties call it with no argument,
        /// so their default is null.
        /// </summary>
        T Get<T>(T defaultValue = default(T), [CallerMemberName]string key = null)
        {
            return _keyValueStorage.Get(key, defaultValue);
        }
    }
}
