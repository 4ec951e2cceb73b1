/*
 * SMS confirmation body: the install id and the code, both sent as strings.
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class ConfirmBySmsRequest {
        [JsonProperty("installId")]
        public virtual string InstallId {get;set;}

        [JsonProperty("code")]
        public virtual string Code {get;set;}
    }
}
