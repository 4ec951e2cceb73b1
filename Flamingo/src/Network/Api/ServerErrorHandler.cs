using System.Threading;
using System.Threading.Tasks;
using Network.Http;

namespace Network.Api
{
    /// <summary>
    /// Turns every bad response into a ServerException carrying the body, so ServiceUtils can map
    /// its error code.
    /// </summary>
    public class ServerErrorHandler : IBadResponseHandler
    {
        /// <summary>
        /// The body alone carries the error code, so the service is not kept.
        /// </summary>
        public ServerErrorHandler(BaseApiService apiService)
        {
        }

        public Task<bool> HandleResponseAsync(HandleResponseParams @params, CancellationToken cancellationToken)
        {
            throw new ServerException(string.IsNullOrEmpty(@params.Content) ? "HTTP " + (int)@params.Response.StatusCode : @params.Content);
        }
    }
}
