using System;

namespace Flamingo.Common.Device
{
    /// <summary>
    /// Device and environment details that platform code must supply. DeviceHasGSM is nullable, so
    /// null means the answer is not known.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// Advertising ID
        /// </summary>
        string AdvertiserId { get; }

        /// <summary>
        /// Application version
        /// </summary>
        string AppVersion { get; }

        /// <summary>
        /// Device model
        /// </summary>
        string Device { get; }

        /// <summary>
        /// Device has GSM
        /// </summary>
        bool? DeviceHasGSM { get; }

        /// <summary>
        /// MAC-address
        /// </summary>
        string MacAddress { get; }

        /// <summary>
        /// OS
        /// </summary>
        string Os { get; }

        /// <summary>
        /// OS version
        /// </summary>
        string OsVersion { get; }

        /// <summary>
        /// Platform = OS+"|" Version
        /// </summary>
        string Platform { get; }

        /// <summary>
        /// User country code
        /// </summary>
        string UserCountry { get; }

        /// <summary>
        /// Vendor (manufacturer)
        /// </summary>
        string VendorId { get; }

        /// <summary>
        /// Gets current culture name in format languageCode-countryCode
        /// </summary>
        string Locale { get; }
    }
}
