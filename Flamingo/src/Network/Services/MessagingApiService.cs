using System.Threading.Tasks;
using Funq;
using Network.Api;
using Network.Http;
using Tango.API.Messaging.Data;

namespace Network.Services
{
    /// <summary>
    /// The messaging API service.
    /// </summary>
    public class MessagingApiService : BaseApiService
    {
        #region Properties
        /// <summary>
        /// All messaging endpoints use POST, including the read calls such as getEncryptionKey and
        /// getAllMessages.
        /// </summary>
        private const string HttpMethod = "POST";

        #region Addresses
        /// <summary>
        /// Addresses are fixed per instance from BaseUri at construction time.
        /// </summary>
        private readonly ServiceAddress _sendMessageAddr = new ServiceAddress(BaseUri, "sendMessage", HttpMethod);
        private readonly ServiceAddress _saveEncryptionKeyAddr = new ServiceAddress(BaseUri, "saveEncryptionKey", HttpMethod);
        private readonly ServiceAddress _getEncryptionKeyAddr = new ServiceAddress(BaseUri, "getEncryptionKey", HttpMethod);

        private readonly ServiceAddress _getAllMessagesAddr = new ServiceAddress(BaseUri, "getAllMessages", HttpMethod);
        private readonly ServiceAddress _removeMessagesAddr = new ServiceAddress(BaseUri, "removeMessages", HttpMethod);
        #endregion
        #endregion

        #region Construct
        /// <summary>
        /// Messaging API service Cctor
        /// </summary>
        /// <param name="handler"><see cref="IBadResponseHandler"/></param>
        public MessagingApiService(IBadResponseHandler handler) : base(handler)
        {
        }

        private static string BaseUri => NetworkConfig.MessagingServiceUri;
        #endregion

        #region Public
        /// <summary>
        /// Send messages to the specified phone numbers.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<Message> SendMessage(SendMessagesRequest request)
        {
            // One request may target several phone numbers, yet the reply is deserialized as a
            // single Message.
            return DoRequest<Message>(_sendMessageAddr, request);
        }

        /// <summary>
        /// Save encryption key for a given recepient phone used for a following encryption when sending messages to him.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<SaveMessageEncryptionKeyResponse> SaveEncryptionKey(SaveMessageEncryptionKeyRequest request)
        {
            // The key stored here is the one a sender later fetches through GetEncryptionKey for
            // the same phone.
            return DoRequest<SaveMessageEncryptionKeyResponse>(_saveEncryptionKeyAddr, request);
        }

        /// <summary>
        /// Get encryption key for a recepient's phone.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<GetMessageEncryptionKeyResponse> GetEncryptionKey(GetMessageEncryptionKeyRequest request)
        {
            // Used before an encrypted send, so the key must have been saved for that recipient
            // beforehand.
            return DoRequest<GetMessageEncryptionKeyResponse>(_getEncryptionKeyAddr, request);
        }

        /// <summary>
        /// Get pending messages of the current user.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<GetAllMessagesResponse> GetAllMessages(BaseRequest request)
        {
            // Only a plain BaseRequest is needed, which suggests the current user is identified by
            // the request's base data.
            return DoRequest<GetAllMessagesResponse>(_getAllMessagesAddr, request);
        }

        /// <summary>
        /// Remove pending messages of the current user.
        /// </summary>
        /// <param name="request">Request info.</param>
        public Task<RemoveMessagesResponse> RemoveMessages(RemoveMessagesRequest request)
        {
            // Pending messages stay on the server until removed through this call.
            return DoRequest<RemoveMessagesResponse>(_removeMessagesAddr, request);
        }
        #endregion
    }
}
