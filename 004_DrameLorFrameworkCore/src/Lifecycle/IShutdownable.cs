/*
 * Called on started roots in reverse dependency order during shutdown.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IShutdownable
    {
        void Shutdown();
    }
}
