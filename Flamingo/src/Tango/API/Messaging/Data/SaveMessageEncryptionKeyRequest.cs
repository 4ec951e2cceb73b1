/*
 * Session request carrying a key string under "key" for the server to store.
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class SaveMessageEncryptionKeyRequest : BaseRequest {
        [JsonProperty("key")]
        public virtual string Key {get;set;}
    }
}
