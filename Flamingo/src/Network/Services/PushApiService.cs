using Funq;
using Network.Api;
using Network.Http;
using System.Threading.Tasks;
using Tango.API.Push.Data;

namespace Network.Services
{
    /// <summary>
    /// Client for push registration, rooted at NetworkConfig.PushApiServiceUri.
    /// </summary>
    public class PushApiService : BaseApiService
    {
        #region Properties

        /// <summary>
        /// POST is used for the single endpoint.
        /// </summary>
        private const string HttpMethod = "POST";

        #region Addresses

        /// <summary>
        /// The same endpoint name is used by DashboardApiService, but under a different base URI.
        /// </summary>
        private readonly ServiceAddress _registerForPushNotificationsAddr = new ServiceAddress(BaseUri, "registerForPushNotifications", HttpMethod);

        #endregion

        #endregion

        #region Construct
        /// <summary>
        /// Push API service Cctor
        /// </summary>
        /// <param name="handler"><see cref="IBadResponseHandler"/></param>
        public PushApiService(IBadResponseHandler handler) : base(handler)
        {
        }

        private static string BaseUri => NetworkConfig.PushApiServiceUri;
        #endregion

        #region Public

        /// <summary>
        /// Registers a given push token for push notifications for the requester.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<string> RegisterForPushNotifications(RegisterForPushNotificationsRequest request)
        {
            // Sends the device push token. No structured body is read back.
            return DoRequest<string>(_registerForPushNotificationsAddr, request);
        }
        #endregion
    }
}
