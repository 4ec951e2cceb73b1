/*
 * Uninstall body: the install id under "installId", as AuthService.Uninstall sends it.
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class UnregisterRequest {
        [JsonProperty("installId")]
        public virtual string InstallId {get;set;}
    }
}
