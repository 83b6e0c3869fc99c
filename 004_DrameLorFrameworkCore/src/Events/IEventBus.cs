/*
 * Typed publish/subscribe contract; Subscribe returns a disposable handle as an alternative to
 * Unsubscribe.
 */
using System;

namespace DrameLor.Framework.Core.Events
{
    public interface IEventBus
    {
        IDisposable Subscribe<TEvent>(Action<TEvent> handler);

        void Unsubscribe<TEvent>(Action<TEvent> handler);

        void Publish<TEvent>(TEvent eventData);
    }
}
