/*
 * Answer carrying the requested key string under "key"; it is null if the field is absent.
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class GetMessageEncryptionKeyResponse {
        [JsonProperty("key")]
        public virtual string Key {get;set;}
    }
}
