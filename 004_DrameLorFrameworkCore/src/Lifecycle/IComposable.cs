/*
 * Synchronous first phase, called on each root before any initialization begins.
 */
namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IComposable
    {
        void Compose();
    }
}
