/*
 * Answer to login: the session string that AuthService.Login returns.
 */
using Newtonsoft.Json;

namespace Tango.API.Authorization.Data {
    public class LoginResponse {
        [JsonProperty("session")]
        public virtual string Session {get;set;}
    }
}
