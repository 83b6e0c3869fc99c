/*
 * Third phase, called after every root has finished initializing.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IRunnable
    {
        void Run();
    }
}
