/*
 * Pending messages grouped by sender phone, plus a timestamp from the server kept as a string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class GetAllMessagesResponse {
        [JsonProperty("messages")]
        public virtual List<PhoneMessages> Messages {get;set;}

        [JsonProperty("timestamp")]
        public virtual string Timestamp {get;set;}
    }
}
