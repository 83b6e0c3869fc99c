/*
 * Creates a SceneTransitionService, exposes it through Service and registers it owned under its
 * concrete type.
 */
using DrameLor.Framework.Core.Lifecycle;

namespace DrameLor.Framework.Core.SceneManagement
{
    public sealed class SceneManagementRoot : FrameworkRoot, IComposable
    {
        public SceneTransitionService Service { get; private set; }

        public void Compose()
        {
            Service = new SceneTransitionService();
            Context.RegisterService(Service, owned: true);
        }
    }
}
