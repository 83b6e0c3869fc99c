/*
 * Disposable handle that runs its unsubscribe action at most once; later Dispose calls do nothing.
 */
using System;

namespace DrameLor.Framework.Core.Events
{
    public sealed class EventSubscription : IDisposable
    {
        private Action _unsubscribe;
        private bool _disposed;

        public bool IsDisposed => _disposed;

        internal EventSubscription(Action unsubscribe)
        {
            _unsubscribe = unsubscribe ?? throw new ArgumentNullException(nameof(unsubscribe));
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;

            var unsubscribe = _unsubscribe;
            // Clearing the field before invoking releases the captured action, so this handle no
            // longer keeps it reachable.
            _unsubscribe = null;

            unsubscribe?.Invoke();
        }
    }
}
