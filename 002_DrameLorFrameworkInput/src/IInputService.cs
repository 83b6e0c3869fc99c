/*
 * Defines the input contract that gameplay code consumes: lifecycle through Activate, Deactivate
 * and SetProfile, per-frame movement, look and button state exposed as properties, generic queries
 * by action name, and interactive rebinding of one binding index with completion and cancel
 * callbacks.
 */
using System;
using UnityEngine;

namespace DrameLor.Framework.Input
{
    public interface IInputService : System.IDisposable
    {
        string ProfileName { get; }
        InputBackend Backend { get; }
        bool IsActive { get; }
        Vector2 Move { get; }
        Vector2 Look { get; }
        bool JumpPressed { get; }
        bool SprintHeld { get; }
        bool InteractPressed { get; }
        bool IsRebinding { get; }
        void Activate();
        void Deactivate();
        void SetProfile(string profileName);
        bool HasAction(string actionName);
        T ReadValue<T>(string actionName) where T : struct;
        bool WasPressedThisFrame(string actionName);
        bool WasReleasedThisFrame(string actionName);
        bool IsPressed(string actionName);
        string GetBindingDisplayName(string actionName, int bindingIndex = 0);
        void StartRebind(string actionName, int bindingIndex, System.Action<string> onComplete = null, System.Action onCancel = null);
        void CancelRebind();
        void ResetBinding(string actionName, int bindingIndex);
    }

    public enum InputBackend { Legacy, NewInputSystem }
    /// <summary>
    /// NewInputProvider rejects a configured profile whose name equals the string form of UIOnly,
    /// so that name is reserved.
    /// </summary>
    public enum InputProfile { UIOnly, FirstPerson, ThirdPerson }
}
