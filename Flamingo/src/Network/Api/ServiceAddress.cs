namespace Network.Api
{
    /// <summary>
    /// One API endpoint: the service's base URI joined with the method path, and the HTTP method.
    /// </summary>
    public class ServiceAddress
    {
        public ServiceAddress(string baseUri, string path, string httpMethod)
        {
            Uri = baseUri + "/" + path;
            HttpMethod = httpMethod;
        }

        public string Uri { get; private set; }

        public string HttpMethod { get; private set; }
    }
}
