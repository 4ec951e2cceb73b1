using System.Threading.Tasks;
using Funq;
using Network.Api;
using Network.Http;
using Tango.API.Authorization.Data;

namespace Network.Services
{
    /// <summary>
    /// The authorization API service.
    /// </summary>
    public class AuthorizationApiService : BaseApiService
    {
        #region Properties
        /// <summary>
        /// Every endpoint of this service is called with POST, and all addresses below share it.
        /// </summary>
        private const string HttpMethod = "POST";

        #region Addresses
        /// <summary>
        /// Field initializers read BaseUri once per instance, so a later change to the configured
        /// URI affects only services built after it.
        /// </summary>
        private readonly ServiceAddress _registerAddr = new ServiceAddress(BaseUri, "register", HttpMethod);
        private readonly ServiceAddress _unregisterAddr = new ServiceAddress(BaseUri, "unregister", HttpMethod);
        private readonly ServiceAddress _loginAddr = new ServiceAddress(BaseUri, "login", HttpMethod);
        private readonly ServiceAddress _confirmBySmsRequestAddr = new ServiceAddress(BaseUri, "confirmBySMS", HttpMethod);
        #endregion
        #endregion

        #region Construct
        /// <summary>
        /// Authorization API service Cctor
        /// </summary>
        /// <param name="handler"><see cref="IBadResponseHandler"/></param>
        public AuthorizationApiService(IBadResponseHandler handler) : base(handler)
        {
        }

        /// <summary>
        /// Read from NetworkConfig on each access rather than cached in a static field.
        /// </summary>
        private static string BaseUri => NetworkConfig.AuthorizationServiceUri;
        #endregion

        #region Public
        /// <summary>
        /// Register new user with a given nickname and country code, if nickname is not taken it returns session id.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<RegisterResponse> Register(RegisterRequest request)
        {
            // The returned task carries the deserialized body. Non-2xx responses go through the
            // handler passed to the constructor.
            return DoRequest<RegisterResponse>(_registerAddr, request);
        }

        /// <summary>
        /// Unregisters existing user and returns nothing if unregistering was success.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<string> Unregister(UnregisterRequest request)
        {
            // Typed as string because this call has no structured response body.
            return DoRequest<string>(_unregisterAddr, request);
        }

        /// <summary>
        /// Performs login action for a given nickname: sends encrypted PIN-code for confirmation.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<LoginResponse> Login(LoginRequest request)
        {
            // The session id does not come from this call. It is returned only after ConfirmBySMS
            // succeeds, so the two calls must happen in that order.
            return DoRequest<LoginResponse>(_loginAddr, request);
        }

        /// <summary>
        /// Performs login action: sends confirmation code and returns session id if login was successful.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<ConfirmBySmsResponse> ConfirmBySMS(ConfirmBySmsRequest request)
        {
            // Completes the flow started by Login. Only this response carries the session id for a
            // login.
            return DoRequest<ConfirmBySmsResponse>(_confirmBySmsRequestAddr, request);
        }
        #endregion
    }
}
