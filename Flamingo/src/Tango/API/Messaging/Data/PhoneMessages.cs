/*
 * The messages from one phone, with the phone held as a string, under "phone" and "messages".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class PhoneMessages {
        [JsonProperty("phone")]
        public virtual string Phone {get;set;}

        [JsonProperty("messages")]
        public virtual List<Message> Messages {get;set;}
    }
}
