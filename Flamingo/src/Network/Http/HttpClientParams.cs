namespace Network.Http
{
    /// <summary>
    /// Arguments of IHttpClientFactory; no job calls that factory yet.
    /// </summary>
    public class HttpClientParams
    {
    }
}
