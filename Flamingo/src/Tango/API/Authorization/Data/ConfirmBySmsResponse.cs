/*
 * Confirmation answer: success may be absent, and balance arrives as a string for AuthService to
 * parse.
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class ConfirmBySmsResponse {
        [JsonProperty("success")]
        public virtual bool? Success {get;set;}

        [JsonProperty("balance")]
        public virtual string Balance {get;set;}
    }
}
