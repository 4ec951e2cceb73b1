using System.Net.Http;

namespace Network.Http
{

    /// <summary>
    /// Http client factory.
    /// Used to inject custom logic such as caching, for each specific <c>HttpClient</c> instance depending on <c>HandleBadResponseAttribute</c> behavior
    /// </summary>
    public interface IHttpClientFactory
    {

        /// <summary>
        /// Creates a new instance of an <see cref="HttpClient"/>.
        /// </summary>
        /// <param name="args">Args.</param>
        /// <returns>
        /// New instance of an <see cref="HttpClient"/> depending <c>HandleBadResponseAttribute</c> behavior
        /// </returns>
        HttpClient CreateHttpClient(HttpClientParams args);
    }
}
