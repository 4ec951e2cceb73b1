/*
 * Session token under "session", shared by the relationships requests that derive from it.
 */
using Newtonsoft.Json;

namespace Tango.API.Relationships.Data {
    public class BaseRequest {
        [JsonProperty("session")]
        public virtual string Session {get;set;}
    }
}
