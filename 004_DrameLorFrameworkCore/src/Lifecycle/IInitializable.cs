/*
 * Second phase, awaited root by root with the lifecycle's cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DrameLor.Framework.Core.Lifecycle
{
    public interface IInitializable
    {
        Task InitializeAsync(CancellationToken cancellationToken);
    }
}
