/*
 * Collects subscription handles so they can be disposed together. Subscribe deduplicates on the
 * bus instance, event type and handler, so repeating the same subscription is ignored. Handles
 * passed to Add are kept without any such check. Clear disposes everything in reverse order and
 * leaves the bag empty and reusable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DrameLor.Framework.Core.Events
{
    public sealed class SubscriptionBag : IDisposable
    {
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        /// <summary>
        /// Keys stay even if the handler is removed from the bus some other way, so a matching
        /// Subscribe stays ignored until Clear.
        /// </summary>
        private readonly HashSet<SubscriptionKey> _keys = new HashSet<SubscriptionKey>();

        public int Count => _subscriptions.Count;

        public void Subscribe<TEvent>(IEventBus eventBus, Action<TEvent> handler)
        {
            if (eventBus == null)
                throw new ArgumentNullException(nameof(eventBus));

            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            var key = new SubscriptionKey(eventBus, typeof(TEvent), handler);

            if (_keys.Add(key) == false)
                return;

            try
            {
                var subscription = eventBus.Subscribe(handler);
                Add(subscription);
            }
            catch
            {
                // Undoing the key lets a failed subscribe be retried.
                _keys.Remove(key);
                throw;
            }
        }

        public void Add(IDisposable subscription)
        {
            if (subscription == null)
                throw new ArgumentNullException(nameof(subscription));

            _subscriptions.Add(subscription);
        }

        public void Clear()
        {
            List<Exception> exceptions = null;

            _keys.Clear();

            // Reverse order disposes the newest subscription first; one failing dispose does not
            // stop the rest, and the list is emptied before the collected errors are rethrown
            // together.
            for (var i = _subscriptions.Count - 1; i >= 0; i--)
            {
                try
                {
                    _subscriptions[i].Dispose();
                }
                catch (Exception exception)
                {
                    exceptions ??= new List<Exception>();
                    exceptions.Add(exception);
                }
            }

            _subscriptions.Clear();

            if (exceptions != null)
                throw new AggregateException(
                    "One or more subscriptions failed to dispose.",
                    exceptions);
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Equality uses reference identity for the bus, so distinct buses never match even if they
        /// override Equals, while handlers compare by delegate equality (same target and method).
        /// </summary>
        private readonly struct SubscriptionKey : IEquatable<SubscriptionKey>
        {
            private readonly IEventBus _eventBus;
            private readonly Type _eventType;
            private readonly Delegate _handler;

            public SubscriptionKey(IEventBus eventBus, Type eventType, Delegate handler)
            {
                _eventBus = eventBus;
                _eventType = eventType;
                _handler = handler;
            }

            public bool Equals(SubscriptionKey other)
            {
                return ReferenceEquals(_eventBus, other._eventBus) &&
                       _eventType == other._eventType &&
                       Equals(_handler, other._handler);
            }

            public override bool Equals(object obj)
            {
                return obj is SubscriptionKey key && Equals(key);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // RuntimeHelpers.GetHashCode is the identity hash, matching the
                    // ReferenceEquals test; multiplying by 397 and XOR-ing mixes in the other
                    // parts, and unchecked lets overflow wrap.
                    var hashCode = RuntimeHelpers.GetHashCode(_eventBus);
                    hashCode = (hashCode * 397) ^ _eventType.GetHashCode();
                    hashCode = (hashCode * 397) ^ _handler.GetHashCode();
                    return hashCode;
                }
            }
        }
    }
}
