using Funq;
using Network.Api;
using Network.Http;
using System.Threading.Tasks;
using Tango.API.Interests.Data;

namespace Network.Services
{
    /// <summary>
    /// Client for the interests service, rooted at NetworkConfig.InterestsServiceUri.
    /// </summary>
    public class InterestsApiService : BaseApiService
    {
        #region Properties

        /// <summary>
        /// All interest endpoints are called with POST.
        /// </summary>
        private const string HttpMethod = "POST";

        #region Addresses

        /// <summary>
        /// Built per instance from BaseUri when the service is constructed.
        /// </summary>
        private readonly ServiceAddress _sendInterestAddr = new ServiceAddress(BaseUri, "sendInterest", HttpMethod);
        private readonly ServiceAddress _removeInterestAddr = new ServiceAddress(BaseUri, "removeInterest", HttpMethod);

        #endregion

        #endregion

        #region Construct
        /// <summary>
        /// Interests API service Cctor
        /// </summary>
        /// <param name="handler"><see cref="IBadResponseHandler"/></param>
        public InterestsApiService(IBadResponseHandler handler) : base(handler)
        {
        }

        private static string BaseUri => NetworkConfig.InterestsServiceUri;
        #endregion

        #region Public

        /// <summary>
        /// Sends a new interest for the current user to the specified recepient.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<SendInterestResponse> SendInterest(SendInterestRequest request)
        {
            // Sends an interest from the current user to the recipient named in the request.
            return DoRequest<SendInterestResponse>(_sendInterestAddr, request);
        }

        /// <summary>
        /// Removes interest for a given recepient.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<string> RemoveInterest(RemoveInterestRequest request)
        {
            // Typed as string because no structured body is expected back.
            return DoRequest<string>(_removeInterestAddr, request);
        }
        #endregion
    }
}
