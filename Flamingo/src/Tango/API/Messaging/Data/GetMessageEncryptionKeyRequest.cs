/*
 * Session request asking for the key stored for the phone under "phone".
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class GetMessageEncryptionKeyRequest : BaseRequest {
        [JsonProperty("phone")]
        public virtual string Phone {get;set;}
    }
}
