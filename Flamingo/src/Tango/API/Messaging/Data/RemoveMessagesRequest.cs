/*
 * Session request carrying a timestamp string under "timestamp" for message removal.
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class RemoveMessagesRequest : BaseRequest {
        [JsonProperty("timestamp")]
        public virtual string Timestamp {get;set;}
    }
}
