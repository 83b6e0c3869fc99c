/*
 * Registers a LogService that writes to the Unity console under ILogService, owned so the context
 * disposes it.
 */
using DrameLor.Framework.Core.Lifecycle;

namespace DrameLor.Framework.Core.Logging
{
    public sealed class LoggingRoot : FrameworkRoot, IComposable
    {
        public void Compose()
        {
            var logService = new LogService(new UnityLogOutput());

            Context.RegisterService<ILogService>(logService, owned: true);
        }
    }
}
