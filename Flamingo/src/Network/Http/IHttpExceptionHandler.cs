using System.Threading;
using System.Threading.Tasks;

namespace Network.Http
{
    /// <summary>
    /// Defines a method that should be used to handle <c>Exception</c>  that have occured during the request
    /// </summary>
    public interface IHttpExceptionHandler
    {
        /// <summary>
        /// Handles the exception that occured during the request to API.
        /// </summary>
        /// <param name="params">Args.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>
        /// A <see cref="Task"/> that represents the send operation. If exception can be successfully handled -
        /// true (continue request chain), otherwise - false (abort); if another exception occured - Task's Exception will be set.
        /// </returns>
        Task<bool> HandleExceptionAsync(HandleExceptionParams @params, CancellationToken cancellationToken);
    }
}
