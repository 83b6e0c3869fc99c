using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Input.Providers;
using UnityEngine;
using UnityEngine.InputSystem;

namespace DrameLor.Framework.Input
{
    /// <summary>
    /// Registers the input service over the actions asset. It is owned, so disposing the context
    /// disables the maps and frees the provider's copy of the asset.
    /// </summary>
    public sealed class InputRoot : FrameworkRoot, IComposable
    {
        [SerializeField] private InputActionAsset _actions;
        [SerializeField] private InputProfileConfig[] _profiles;

        public void Compose()
        {
            var provider = new NewInputProvider(_actions, _profiles);
            Context.RegisterService<IInputService>(new InputService(provider), owned: true);
        }
    }
}
