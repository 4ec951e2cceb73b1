/*
 * Session request with one target phone number and the message text, under "phoneNumber" and
 * "messageText".
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class SendMessagesRequest : BaseRequest {
        [JsonProperty("phoneNumber")]
        public virtual string PhoneNumber {get;set;}

        [JsonProperty("messageText")]
        public virtual string MessageText {get;set;}
    }
}
