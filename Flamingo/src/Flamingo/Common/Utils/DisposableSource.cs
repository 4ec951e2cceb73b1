using System;

namespace Flamingo.Common.Utils
{
    /// <summary>
    /// Runs the given action once, when disposed.
    /// </summary>
    public class DisposableSource : IDisposable
    {
        private Action _dispose;

        public DisposableSource(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            var dispose = _dispose;
            _dispose = null;
            dispose?.Invoke();
        }
    }
}
