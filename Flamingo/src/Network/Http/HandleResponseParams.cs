using System.Net.Http;

namespace Network.Http
{
    /// <summary>
    /// A bad response and its body, already read.
    /// </summary>
    public class HandleResponseParams
    {
        public HttpResponseMessage Response { get; set; }

        public string Content { get; set; }
    }
}
