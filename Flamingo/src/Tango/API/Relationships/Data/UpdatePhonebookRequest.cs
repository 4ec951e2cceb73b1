/*
 * Session request with the full phonebook and the added and removed phones, mirroring
 * PhoneBookDiff's three lists but holding the phones as strings rather than longs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tango.API.Relationships.Data {
    public class UpdatePhonebookRequest : BaseRequest {
        [JsonProperty("phonebook")]
        public virtual List<string> Phonebook {get;set;}

        [JsonProperty("phonesAdded")]
        public virtual List<string> PhonesAdded {get;set;}

        [JsonProperty("phonesRemoved")]
        public virtual List<string> PhonesRemoved {get;set;}
    }
}
