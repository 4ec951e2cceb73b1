/*
 * A dashboard bonus as the server sends it; every field arrives as a string, and each JSON key
 * must match the server's spelling exactly.
 */
using Newtonsoft.Json;

namespace Tango.API.Dashboard.Data {
    public class Bonus {
        [JsonProperty("type")]
        public virtual string Type {get;set;}

        [JsonProperty("avalabilityDateTime")]
        public virtual string AvalabilityDateTime {get;set;}

        [JsonProperty("timePeriod")]
        public virtual string TimePeriod {get;set;}

        [JsonProperty("balance")]
        public virtual string Balance {get;set;}
    }
}
