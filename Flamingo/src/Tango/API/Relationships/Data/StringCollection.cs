/*
 * Wraps a list of strings under the JSON key "items".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tango.API.Relationships.Data {
    public class StringCollection {
        [JsonProperty("items")]
        public virtual List<string> Items {get;set;}
    }
}
