/*
 * Answer to saving a key; success is nullable, so an absent field reads as null.
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class SaveMessageEncryptionKeyResponse {
        [JsonProperty("success")]
        public virtual bool? Success {get;set;}
    }
}
