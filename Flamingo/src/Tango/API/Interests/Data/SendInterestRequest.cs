/*
 * Body for sending an interest: the session, the target phone and the interest period id, all
 * strings filled by InterestsService.Ping.
 */
using Newtonsoft.Json;

namespace Tango.API.Interests.Data {
    public class SendInterestRequest {
        [JsonProperty("session")]
        public virtual string Session {get;set;}

        [JsonProperty("phone")]
        public virtual string Phone {get;set;}

        [JsonProperty("interestPeriodId")]
        public virtual string InterestPeriodId {get;set;}
    }
}
