using System;
using System.Threading.Tasks;

namespace Flamingo.Common.Utils
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Rethrows a failure of the task as the exception that <paramref name="wrap"/> makes of it.
        /// </summary>
        public static async Task<T> WrapException<T>(this Task<T> task, Func<Exception, Exception> wrap)
        {
            try
            {
                return await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var wrapped = wrap(e);
                if (wrapped == e)
                {
                    throw;
                }
                throw wrapped;
            }
        }
    }
}
