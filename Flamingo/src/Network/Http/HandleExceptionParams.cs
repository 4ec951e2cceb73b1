namespace Network.Http
{
    /// <summary>
    /// Arguments of IHttpExceptionHandler; nothing calls that handler yet.
    /// </summary>
    public class HandleExceptionParams
    {
    }
}
