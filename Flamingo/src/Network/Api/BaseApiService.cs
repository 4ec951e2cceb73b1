/*
 * Every service instance shares one static HttpClient and one Json.NET serializer. DoRequest
 * serializes the request into the body and sends it with the address's method. It then reads the
 * whole body and either hands a bad status to the handler or returns the body, raw or
 * deserialized.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Network.Http;

namespace Network.Api
{
    /// <summary>
    /// Posts a request as JSON and reads the answer. A non-2xx answer goes to the bad response
    /// handler; a connection that fails surfaces as a WebException.
    /// </summary>
    public class BaseApiService
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly IBadResponseHandler _badResponseHandler;

        private static readonly ISerializer Serializer = new JsonNetSerializer();

        /// <summary>
        /// This constructor leaves no handler, so any non-2xx answer throws HttpRequestException.
        /// </summary>
        public BaseApiService()
        {
        }

        public BaseApiService(IBadResponseHandler badResponseHandler)
        {
            _badResponseHandler = badResponseHandler;
        }

        /// <summary>
        /// T string gives the raw body.
        /// </summary>
        protected async Task<T> DoRequest<T>(ServiceAddress address, object request)
        {
            string body;
            HttpResponseMessage response;
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(address.HttpMethod), address.Uri)
                {
                    Content = new StringContent(Serializer.Serialize(request), Encoding.UTF8, "application/json")
                };
                response = await Client.SendAsync(message).ConfigureAwait(false);
                body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is translated; a timeout's TaskCanceledException and
                // other exceptions pass up unchanged.
                throw new WebException(ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
            }

            if (!response.IsSuccessStatusCode)
            {
                // If the handler returns true, the body is still deserialized as T below.
                // ServerErrorHandler never returns; it throws ServerException.
                var handled = _badResponseHandler != null && await _badResponseHandler.HandleResponseAsync(
                    new HandleResponseParams { Response = response, Content = body }, CancellationToken.None).ConfigureAwait(false);
                if (!handled)
                {
                    // For example, status 404 with the body "missing" gives the message "HTTP 404:
                    // missing".
                    throw new HttpRequestException("HTTP " + (int)response.StatusCode + ": " + body);
                }
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)body;
            }
            return Serializer.Deserialize<T>(body);
        }
    }
}
