using System.Threading;
using System.Threading.Tasks;

namespace Network.Http
{
    /// <summary>
    /// Defines a method that should be used to handle bad <c>HttpResponseMessage</c> (status !=2xx) <br />
    /// Useful for showing error or success messages arrived with response on success or error.
    /// </summary>
    public interface IBadResponseHandler
    {
        /// <summary>
        /// Handles resonse on bad (status != 2xx)
        /// </summary>
        /// <param name="params">Args.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>
        /// A <see cref="Task"/> that represents the send operation. If response can be successfully handled -
        /// true (continue request chain), otherwise - false (abort); if another exception occured - Task's Exception will be set.
        /// </returns>
        Task<bool> HandleResponseAsync(HandleResponseParams @params, CancellationToken cancellationToken);
    }
}
