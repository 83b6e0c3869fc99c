using System;
using DrameLor.Framework.Input.Providers;
using UnityEngine;

namespace DrameLor.Framework.Input
{
    /// <summary>
    /// The game's input facade over one provider, the NewInputProvider in the shipped game.
    /// </summary>
    public sealed class InputService : IInputService
    {
        private readonly IInputProvider _provider;

        public InputService(IInputProvider provider)
        {
            _provider = provider;
            // Legacy is the only other backend the enum names.
            Backend = provider is NewInputProvider ? InputBackend.NewInputSystem : InputBackend.Legacy;
        }

        public string ProfileName { get; private set; }
        public InputBackend Backend { get; }
        public bool IsActive => _provider.IsActive;
        public bool IsRebinding => _provider.IsRebinding;
        public Vector2 Move => _provider.ReadFrame().Move;
        public Vector2 Look => _provider.ReadFrame().Look;
        public bool JumpPressed => _provider.ReadFrame().Jump;
        public bool SprintHeld => _provider.ReadFrame().Sprint;
        public bool InteractPressed => _provider.ReadFrame().Interact;

        /// <summary>
        /// UIOnly is no map: it deactivates the provider, so gameplay reads nothing until another
        /// profile is set.
        /// </summary>
        public void SetProfile(string profileName)
        {
            if (profileName == InputProfile.UIOnly.ToString())
            {
                _provider.Deactivate();
            }
            else
            {
                _provider.SetProfile(profileName);
                _provider.Activate();
            }

            ProfileName = profileName;
        }

        public void Activate() => _provider.Activate();
        public void Deactivate() => _provider.Deactivate();

        public bool HasAction(string actionName) => _provider.HasAction(actionName);
        public T ReadValue<T>(string actionName) where T : struct => _provider.ReadValue<T>(actionName);
        public bool WasPressedThisFrame(string actionName) => _provider.WasPressedThisFrame(actionName);
        public bool WasReleasedThisFrame(string actionName) => _provider.WasReleasedThisFrame(actionName);
        public bool IsPressed(string actionName) => _provider.IsPressed(actionName);
        public string GetBindingDisplayName(string actionName, int bindingIndex = 0) => _provider.GetBindingDisplayName(actionName, bindingIndex);

        public void StartRebind(string actionName, int bindingIndex, Action<string> onComplete = null, Action onCancel = null) =>
            _provider.StartRebind(actionName, bindingIndex, onComplete, onCancel);

        public void CancelRebind() => _provider.CancelRebind();
        public void ResetBinding(string actionName, int bindingIndex) => _provider.ResetBinding(actionName, bindingIndex);
        public void Dispose() => _provider.Dispose();
    }
}
