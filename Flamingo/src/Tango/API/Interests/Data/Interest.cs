/*
 * Server form of an interest, holding connected and expired flags that Flamingo's own Interest
 * copies.
 */
using Newtonsoft.Json;

namespace Tango.API.Interests.Data {
    public class Interest {
        [JsonProperty("connected")]
        public virtual bool Connected {get;set;}

        [JsonProperty("expired")]
        public virtual bool Expired {get;set;}
    }
}
