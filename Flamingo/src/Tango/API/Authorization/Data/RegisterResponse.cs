/*
 * Answer to registration: the new install id that AuthService.Install returns.
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class RegisterResponse {
        [JsonProperty("installId")]
        public virtual string InstallId {get;set;}
    }
}
