namespace Network.Http
{
    /// <summary>
    /// Arguments of IHttpExceptionHandler; no job calls that handler yet.
    /// </summary>
    public class HandleExceptionParams
    {
    }
}
