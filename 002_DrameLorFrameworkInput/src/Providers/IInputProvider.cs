/*
 * Backend-facing counterpart of IInputService with the same lifecycle, named-action queries and
 * rebinding calls, except that per-frame gameplay state is fetched as one InputFrame snapshot and
 * the binding index has no default.
 */
using System;

namespace DrameLor.Framework.Input.Providers
{
    public interface IInputProvider : System.IDisposable
    {
        bool IsActive { get; }
        bool IsRebinding { get; }
        void Activate();
        void Deactivate();
        void SetProfile(string profileName);
        /// <summary>
        /// Returns a whole frame at once; NewInputProvider returns InputFrame.Empty while inactive
        /// or rebinding.
        /// </summary>
        InputFrame ReadFrame();
        bool HasAction(string actionName);
        T ReadValue<T>(string actionName) where T : struct;
        bool WasPressedThisFrame(string actionName);
        bool WasReleasedThisFrame(string actionName);
        bool IsPressed(string actionName);
        string GetBindingDisplayName(string actionName, int bindingIndex);
        void StartRebind(string actionName, int bindingIndex, Action<string> onComplete, Action onCancel);
        void CancelRebind();
        void ResetBinding(string actionName, int bindingIndex);
    }
}
