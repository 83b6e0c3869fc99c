/*
 * Typed in-process publish/subscribe: handlers are stored per exact generic event type, and
 * Publish calls every handler registered for that type in subscription order. Each subscription
 * returns a disposable handle that removes it. Disposing the bus drops all handlers and makes
 * later calls throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrameLor.Framework.Core.Events
{
    public sealed class EventBus : IEventBus, IDisposable
    {
        /// <summary>
        /// Each list holds only Action&lt;TEvent&gt; for its key type, which keeps the cast in
        /// Publish valid; a type with no handlers has no entry.
        /// </summary>
        private readonly Dictionary<Type, List<Delegate>> _handlers =
            new Dictionary<Type, List<Delegate>>();

        private bool _disposed;

        public bool IsDisposed => _disposed;

        public IDisposable Subscribe<TEvent>(Action<TEvent> handler)
        {
            ThrowIfDisposed();

            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            var eventType = typeof(TEvent);

            if (!_handlers.TryGetValue(eventType, out var handlers))
            {
                handlers = new List<Delegate>();
                _handlers.Add(eventType, handlers);
            }

            // The same delegate may be added twice; it then runs twice per publish, and each
            // removal takes out one occurrence.
            handlers.Add(handler);

            return new EventSubscription(() =>
            {
                if (_disposed)
                    return;

                RemoveHandler(eventType, handler);
            });
        }

        public void Unsubscribe<TEvent>(Action<TEvent> handler)
        {
            ThrowIfDisposed();

            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            RemoveHandler(typeof(TEvent), handler);
        }

        public void Publish<TEvent>(TEvent eventData)
        {
            ThrowIfDisposed();

            // Lookup uses the static type argument, so Publish<Base>(derived) reaches Base
            // handlers but not handlers subscribed for the derived type.
            var eventType = typeof(TEvent);

            if (!_handlers.TryGetValue(eventType, out var handlers))
                return;

            // Iterating a copy lets handlers subscribe or unsubscribe during dispatch, but a
            // handler removed mid-dispatch still runs this time.
            var snapshot = handlers.ToArray();

            foreach (var candidate in snapshot)
            {
                if (_disposed)
                    break;

                try
                {
                    ((Action<TEvent>)candidate).Invoke(eventData);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        private void RemoveHandler(Type eventType, Delegate handler)
        {
            if (!_handlers.TryGetValue(eventType, out var handlers))
                return;

            handlers.Remove(handler);

            if (handlers.Count == 0)
                _handlers.Remove(eventType);
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(EventBus));
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _handlers.Clear();
        }
    }
}
