using Funq;
using Network.Api;
using Network.Http;
using System.Threading.Tasks;
using Tango.API.Relationships.Data;

namespace Network.Services
{
    /// <summary>
    /// Client for the relationships service: phonebook sync and friend list.
    /// </summary>
    public class RelationshipsApiService : BaseApiService
    {
        #region Properties
        /// <summary>
        /// Both endpoints use POST, even the read-only getFriends.
        /// </summary>
        private const string HttpMethod = "POST";

        #region Addresses
        /// <summary>
        /// Built per instance from BaseUri when the service is constructed.
        /// </summary>
        private readonly ServiceAddress _updatePhonebookAddr = new ServiceAddress(BaseUri, "updatePhonebook", HttpMethod);
        private readonly ServiceAddress _getFriendsAddr = new ServiceAddress(BaseUri, "getFriends", HttpMethod);
        #endregion
        #endregion

        #region Construct
        /// <summary>
        /// Relationships API service Cctor
        /// </summary>
        /// <param name="handler"><see cref="IBadResponseHandler"/></param>
        public RelationshipsApiService(IBadResponseHandler handler) : base(handler)
        {
        }

        private static string BaseUri => NetworkConfig.RelationshipsApiServiceUri;
        #endregion

        #region Public
        /// <summary>
        /// Updates user's phonebook: creates new or updates existing relations.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<string> UpdatePhonebook(UpdatePhonebookRequest request)
        {
            // Creates new relations or updates existing ones. No structured body is read back.
            return DoRequest<string>(_updatePhonebookAddr, request);
        }

        /// <summary>
        /// Returns a friend list of the requester.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<StringCollection> GetFriends(BaseRequest request)
        {
            // The friend list comes back as a StringCollection. Only the base request data is
            // sent.
            return DoRequest<StringCollection>(_getFriendsAddr, request);
        }
        #endregion
    }
}
