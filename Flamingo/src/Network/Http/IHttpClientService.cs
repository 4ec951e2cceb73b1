using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Network.Http
{

    /// <summary>
    /// Service to send an Http requests
    /// </summary>
    public interface IHttpClientService
    {

        /// <summary>
        /// Sends an <c>HttpRequestMessage</c> (as an asynchronous operation), wait maximum 100 seconds for the response to complete.
        /// </summary>
        /// <param name="request">The <c>HttpRequestMessage</c> to send.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>
        /// A <see cref="Task"/> that represents the send operation. If no error occured during a request -
        /// <see cref="HttpResponseMessage"/> (it's status code can be either 2xx = Success or not), otherwise - null + Exception is set.
        /// </returns>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);

        /// <summary>
        /// Sends an <c>HttpRequestMessage</c> (as an asynchronous operation), wait maximum 100 seconds for the response to complete.
        /// </summary>
        /// <param name="request">The <c>HttpRequestMessage</c> to send.</param>
        /// <param name="completionOption">When the operation should complete (as soon as a response is available or after reading the whole response content including all content).</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>
        /// A <see cref="Task"/> that represents the send operation. If no error occured during a request -
        /// <see cref="HttpResponseMessage"/> (it's status code can be either 2xx = Success or not), otherwise - null + Exception is set.
        /// </returns>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
    }
}
