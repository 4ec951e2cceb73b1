/*
 * Answers the shared device-description interface from the Android context and the static Build
 * values. Most properties query the system again on every read. Only MacAddress keeps its result
 * in a field. The OS and platform names are fixed strings.
 */
using System;
using Android.Content;
using Android.Net.Wifi;
using Flamingo.Common.Device;
using Android.OS;
using Android.Telephony;

namespace Flamingo.Droid
{
    public class DeviceInfoAndroid : IDeviceInfo
    {
        private readonly Context _context;
        private string _macAddress;

        public DeviceInfoAndroid(Context context)
        {
            _context = context;
        }

        #region DeviceInfo implementation

        public string AdvertiserId
        {
            get
            {
                return string.Empty;
            }
        }

        public string AppVersion
        {
            get
            {
                // Looks up this app's own package with no extra flags and returns its version
                // name.
                return _context.PackageManager.GetPackageInfo(_context.PackageName, 0).VersionName;
            }
        }

        public string Device
        {
            get
            {
                return Build.Model;
            }
        }

        public bool? DeviceHasGSM
        {
            get
            {
                var telephonyManager = (TelephonyManager)_context.GetSystemService(Context.TelephonyService);
                // Always yields true or false, never null. Any phone type other than None counts,
                // so a CDMA phone also reports true.
                return telephonyManager.PhoneType != PhoneType.None;
            }
        }

        public string MacAddress
        {
            get
            {
                // A null result is not kept, so a read that finds no address queries the Wi-Fi
                // service again next time.
                if (_macAddress == null)
                {
                    var wifiManager = (WifiManager)_context.GetSystemService(Context.WifiService);
                    WifiInfo info = wifiManager.ConnectionInfo;
                    _macAddress = info.MacAddress;
                }
                return _macAddress;
            }
        }

        public string Os
        {
            get
            {
                return "Android";
            }
        }

        public string OsVersion
        {
            get
            {
                return Build.VERSION.Release;
            }
        }

        public string Platform
        {
            get
            {
                return "Android";
            }
        }

        public string UserCountry
        {
            get
            {
                // Country code of the current configuration locale. It is empty when that locale
                // has no country.
                return _context.Resources.Configuration.Locale.Country;
            }
        }

        public string VendorId
        {
            get
            {
                // Reports the manufacturer name as the vendor id.
                return Build.Manufacturer;
            }
        }

        public string Locale
        {
            get
            {
                // Language code of the same locale, lower-cased with the current culture's rules.
                return _context.Resources.Configuration.Locale.Language.ToLower ();
            }
        }

        #endregion
    }
}
