/*
 * Answer to sending an interest: the interest's flags and the new balance, kept as a string.
 */
using Newtonsoft.Json;

namespace Tango.API.Interests.Data {
    public class SendInterestResponse {
        [JsonProperty("interest")]
        public virtual Interest Interest {get;set;}

        [JsonProperty("newBalance")]
        public virtual string NewBalance {get;set;}
    }
}
