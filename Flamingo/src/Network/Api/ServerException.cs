using System;

namespace Network.Api
{
    /// <summary>
    /// A non-2xx answer from the server; the message is the response body, which holds the error code.
    /// </summary>
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        {
        }
    }
}
