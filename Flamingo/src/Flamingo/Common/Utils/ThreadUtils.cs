/*
 * Captures one SynchronizationContext so callbacks can be marshalled onto that thread later:
 * asynchronously with Post, or blocking with Send.
 */
using System.Threading;

namespace Flamingo.Common.Utils
{
    public static class ThreadUtils
    {
        /// <summary>
        /// Must run on the UI thread before Post or Send is called. Otherwise _syncContext stays
        /// null and those calls throw.
        /// </summary>
        public static void InitWithCurrentThreadAsUIThread()
        {
            _syncContext = SynchronizationContext.Current;
        }

        static SynchronizationContext _syncContext;

        public static void Post(SendOrPostCallback callback)
        {
            _syncContext.Post(callback, null);
        }

        public static void Send(SendOrPostCallback callback)
        {
            _syncContext.Send(callback, null);
        }
    }
}
