/*
 * Push registration body: the session, the device token and the platform, all strings, with its
 * own session field rather than a shared base.
 */
using Newtonsoft.Json;

namespace Tango.API.Push.Data {
    public class RegisterForPushNotificationsRequest {
        [JsonProperty("session")]
        public virtual string Session {get;set;}

        [JsonProperty("deviceToken")]
        public virtual string DeviceToken {get;set;}

        [JsonProperty("platform")]
        public virtual string Platform {get;set;}
    }
}
