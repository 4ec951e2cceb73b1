/*
 * Carries the session token under "session" for the messaging requests that derive from it.
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class BaseRequest {
        [JsonProperty("session")]
        public virtual string Session {get;set;}
    }
}
