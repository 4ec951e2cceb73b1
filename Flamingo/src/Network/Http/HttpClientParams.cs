namespace Network.Http
{
    /// <summary>
    /// Arguments of IHttpClientFactory; nothing calls that factory yet.
    /// </summary>
    public class HttpClientParams
    {
    }
}
