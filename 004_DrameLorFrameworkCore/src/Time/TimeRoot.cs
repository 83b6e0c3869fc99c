/*
 * Registers a UnityTimeService as the owned ITimeService, so disposing the context restores
 * Unity's time scale.
 */
using DrameLor.Framework.Core.Lifecycle;

namespace DrameLor.Framework.Core.Time
{
    public sealed class TimeRoot : FrameworkRoot, IComposable
    {
        public void Compose()
        {
            Context.RegisterService<ITimeService>(
                new UnityTimeService(),
                owned: true);
        }
    }
}
