/*
 * Login body: only the install id, sent under "installId".
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class LoginRequest {
        [JsonProperty("installId")]
        public virtual string InstallId {get;set;}
    }
}
