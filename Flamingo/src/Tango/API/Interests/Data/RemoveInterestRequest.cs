/*
 * Body for removing an interest: the session and the target phone, both strings.
 */
using Newtonsoft.Json;

namespace Tango.API.Interests.Data {
    public class RemoveInterestRequest {
        [JsonProperty("session")]
        public virtual string Session {get;set;}

        [JsonProperty("phone")]
        public virtual string Phone {get;set;}
    }
}
