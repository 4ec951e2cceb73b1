/*
 * Registration body that AuthService.Install fills from IDeviceInfo plus the phone and referrer.
 * Json.NET writes each property under its JsonProperty name, so renaming a C# property leaves the
 * JSON unchanged, but editing a name string changes what the server receives.
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class RegisterRequest {
        [JsonProperty("phone")]
        public virtual string Phone {get;set;}

        [JsonProperty("referrer")]
        public virtual string Referrer {get;set;}

        [JsonProperty("advertiserId")]
        public virtual string AdvertiserId {get;set;}

        [JsonProperty("appVersion")]
        public virtual string AppVersion {get;set;}

        [JsonProperty("device")]
        public virtual string Device {get;set;}

        /// <summary>
        /// Nullable, so an unknown GSM state is sent as JSON null rather than false.
        /// </summary>
        [JsonProperty("deviceHasGSM")]
        public virtual bool? DeviceHasGSM {get;set;}

        [JsonProperty("macAddress")]
        public virtual string MacAddress {get;set;}

        [JsonProperty("os")]
        public virtual string Os {get;set;}

        [JsonProperty("osVersion")]
        public virtual string OsVersion {get;set;}

        [JsonProperty("platform")]
        public virtual string Platform {get;set;}

        [JsonProperty("userCountry")]
        public virtual string UserCountry {get;set;}

        [JsonProperty("vendorId")]
        public virtual string VendorId {get;set;}

        [JsonProperty("locale")]
        public virtual string Locale {get;set;}
    }
}
