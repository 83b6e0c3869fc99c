/*
 * During composition, registers a new EventBus with the context as the IEventBus service, flagged
 * as owned.
 */
using DrameLor.Framework.Core.Lifecycle;

namespace DrameLor.Framework.Core.Events
{
    public sealed class EventBusRoot : FrameworkRoot, IComposable
    {
        public void Compose()
        {
            Context.RegisterService<IEventBus>(new EventBus(), owned: true);
        }
    }
}
