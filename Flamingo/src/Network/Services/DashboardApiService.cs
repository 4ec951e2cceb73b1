using System.Threading.Tasks;
using Funq;
using Network.Api;
using Network.Http;
using Tango.API.Push.Data;

namespace Network.Services
{
    /// <summary>
    /// The dashboard API service.
    /// </summary>
    public class DashboardApiService : BaseApiService
    {
        #region Properties
        /// <summary>
        /// POST is used for the single endpoint.
        /// </summary>
        private const string HttpMethod = "POST";

        #region Addresses
        /// <summary>
        /// Same path and request type as PushApiService. Only BaseUri differs, so each call reaches
        /// a different host or path root.
        /// </summary>
        private readonly ServiceAddress _registerForPushNotificationsAddr = new ServiceAddress(BaseUri, "registerForPushNotifications", HttpMethod);
        #endregion
        #endregion

        #region Construct
        /// <summary>
        /// Dashboard API service Cctor
        /// </summary>
        /// <param name="handler"><see cref="IBadResponseHandler"/></param>
        public DashboardApiService(IBadResponseHandler handler) : base(handler)
        {
        }

        /// <summary>
        /// This base URI is what separates this service from PushApiService.
        /// </summary>
        private static string BaseUri => NetworkConfig.DashboardApiServiceUri;
        #endregion

        #region Public
        /// <summary>
        /// Registers a given push token for push notifications for the requester.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<string> RegisterForPushNotifications(RegisterForPushNotificationsRequest request)
        {
            // Sends the push token to the dashboard service. No structured body is read back.
            return DoRequest<string>(_registerForPushNotificationsAddr, request);
        }
        #endregion
    }
}
