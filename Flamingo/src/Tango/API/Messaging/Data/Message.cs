/*
 * One message: its text, date and time, and type, all as strings under "text", "datetime" and
 * "type".
 */
using Newtonsoft.Json;

namespace Tango.API.Messaging.Data {
    public class Message {
        [JsonProperty("text")]
        public virtual string Text {get;set;}

        [JsonProperty("datetime")]
        public virtual string Datetime {get;set;}

        [JsonProperty("type")]
        public virtual string Type {get;set;}
    }
}
