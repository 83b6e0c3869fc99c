/*
 * Implements IInputProvider on Unity's Input System by cloning the given action asset and
 * switching among its action maps by profile name. The constructor validates the profile table,
 * and SetProfile must then pick a map before Activate enables it. ReadFrame and the named-action
 * queries read from the current map and return neutral values while inactive or rebinding.
 * StartRebind disables the map for one interactive rebind at a time, and FinishRebind, reached
 * from the complete or cancel callback, clears the operation and re-enables the map. Dispose
 * cancels any rebind, deactivates and destroys the clone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace DrameLor.Framework.Input.Providers
{
    public sealed class NewInputProvider : IInputProvider
    {
        /// <summary>
        /// Private clone of the asset passed in; every map lookup and binding override goes to this
        /// copy, and Dispose destroys it.
        /// </summary>
        private readonly InputActionAsset _runtimeAsset;
        /// <summary>
        /// Maps profile name to action map name with ordinal comparison, so profile names are
        /// case-sensitive.
        /// </summary>
        private readonly Dictionary<string, string> _profileMaps;
        private InputActionMap _currentMap;
        /// <summary>
        /// Cached well-known actions of the current map; each may be null when the map lacks that
        /// action, and ReadFrame then reports zero or false for it.
        /// </summary>
        private InputAction _move;
        private InputAction _look;
        private InputAction _jump;
        private InputAction _sprint;
        private InputAction _interact;
        /// <summary>
        /// Non-null exactly while an interactive rebind runs; IsRebinding is derived from it.
        /// </summary>
        private InputActionRebindingExtensions.RebindingOperation _rebindOperation;
        private bool _disposed;

        public bool IsActive { get; private set; }
        public bool IsRebinding => _rebindOperation != null;

        public NewInputProvider(InputActionAsset asset, InputProfileConfig[] profiles)
        {
            if (asset == null) throw new ArgumentNullException(nameof(asset));
            _profileMaps = new Dictionary<string, string>(StringComparer.Ordinal);
            if (profiles == null || profiles.Length == 0) throw new ArgumentException("At least one input profile is required.", nameof(profiles));
            foreach (InputProfileConfig profile in profiles)
            {
                if (profile == null || string.IsNullOrWhiteSpace(profile.ProfileName) || string.IsNullOrWhiteSpace(profile.ActionMapName))
                    throw new ArgumentException("Profiles require non-empty names and Action Maps.", nameof(profiles));
                // A profile named exactly "UIOnly" is refused here.
                if (profile.ProfileName == InputProfile.UIOnly.ToString())
                    throw new ArgumentException("UIOnly is a reserved profile name.", nameof(profiles));
                if (_profileMaps.ContainsKey(profile.ProfileName))
                    throw new ArgumentException($"Duplicate input profile '{profile.ProfileName}'.", nameof(profiles));
                _profileMaps.Add(profile.ProfileName, profile.ActionMapName);
                // The map is checked against the source asset before cloning, so a failure throws
                // from the constructor and no clone is ever created.
                if (asset.FindActionMap(profile.ActionMapName, false) == null)
                    throw new ArgumentException($"Action Map '{profile.ActionMapName}' not found for profile '{profile.ProfileName}'.", nameof(profiles));
            }
            _runtimeAsset = UnityEngine.Object.Instantiate(asset);
        }

        public void SetProfile(string profileName)
        {
            ThrowIfDisposed();
            if (IsRebinding) throw new InvalidOperationException("Cannot switch profile during rebinding.");
            if (string.IsNullOrWhiteSpace(profileName)) throw new ArgumentException("Profile name cannot be empty.", nameof(profileName));
            if (!_profileMaps.TryGetValue(profileName, out string mapName))
                throw new InvalidOperationException($"Input profile '{profileName}' is not configured.");

            InputActionMap newMap = _runtimeAsset.FindActionMap(mapName, false);
            if (newMap == null) throw new InvalidOperationException($"Input Action Map '{mapName}' not found.");
            // Selecting the map that is already current returns early, so repeated calls don't
            // cycle Disable and Enable.
            if (_currentMap == newMap) return;

            // All five actions are looked up and type-checked before any field changes, so a
            // validation failure leaves the previous profile fully in place.
            InputAction move = FindOptional(newMap, "Move");
            InputAction look = FindOptional(newMap, "Look");
            InputAction jump = FindOptional(newMap, "Jump");
            InputAction sprint = FindOptional(newMap, "Sprint");
            InputAction interact = FindOptional(newMap, "Interact");
            ValidateVector2(move, "Move"); ValidateVector2(look, "Look");
            ValidateButton(jump, "Jump"); ValidateButton(sprint, "Sprint"); ValidateButton(interact, "Interact");

            // When active, the old map is disabled and the new one enabled so only one map is
            // live; when inactive, only the references change and Activate enables the new map
            // later.
            bool wasActive = IsActive;
            if (wasActive) _currentMap?.Disable();
            _currentMap = newMap; _move = move; _look = look; _jump = jump; _sprint = sprint; _interact = interact;
            if (wasActive) _currentMap.Enable();
        }

        public void Activate()
        {
            ThrowIfDisposed();
            if (IsActive) return;
            if (_currentMap == null) throw new InvalidOperationException("SetProfile must be called before Activate.");
            if (IsRebinding) throw new InvalidOperationException("Cannot activate during rebinding.");
            _currentMap.Enable();
            IsActive = true;
        }

        public void Deactivate()
        {
            // Runs even after Dispose and cancels any rebind first so FinishRebind can restore
            // state; a second call with nothing active does nothing.
            if (IsRebinding) CancelRebind();
            if (!IsActive) return;
            _currentMap?.Disable();
            IsActive = false;
        }

        public InputFrame ReadFrame()
        {
            ThrowIfDisposed();
            // Inactive or rebinding yields InputFrame.Empty instead of reading any action.
            if (!IsActive || IsRebinding) return InputFrame.Empty;
            Vector2 move = _move != null ? _move.ReadValue<Vector2>() : Vector2.zero;
            Vector2 look = _look != null ? _look.ReadValue<Vector2>() : Vector2.zero;
            bool jump = _jump != null && _jump.WasPressedThisFrame();
            bool sprint = _sprint != null && _sprint.IsPressed();
            bool interact = _interact != null && _interact.WasPressedThisFrame();
            // Only move is clamped: a keyboard diagonal of (1, 1) has length about 1.414 and
            // becomes about (0.707, 0.707), while look passes through unclamped.
            return new InputFrame(Vector2.ClampMagnitude(move, 1f), look, jump, sprint, interact);
        }

        public bool HasAction(string actionName)
        {
            ThrowIfDisposed();
            // Unlike GetAction, reports false rather than throwing for a blank name or before any
            // profile is set.
            return !string.IsNullOrWhiteSpace(actionName) && _currentMap != null && _currentMap.FindAction(actionName, false) != null;
        }

        public T ReadValue<T>(string actionName) where T : struct
        {
            // GetAction throws for an unknown action even while inactive; a found action yields
            // default when inactive or rebinding.
            InputAction action = GetAction(actionName);
            return IsActive && !IsRebinding ? action.ReadValue<T>() : default;
        }

        public bool WasPressedThisFrame(string actionName) { InputAction action = GetAction(actionName); return IsActive && !IsRebinding && action.WasPressedThisFrame(); }
        public bool WasReleasedThisFrame(string actionName) { InputAction action = GetAction(actionName); return IsActive && !IsRebinding && action.WasReleasedThisFrame(); }
        public bool IsPressed(string actionName) { InputAction action = GetAction(actionName); return IsActive && !IsRebinding && action.IsPressed(); }

        public string GetBindingDisplayName(string actionName, int bindingIndex)
        {
            InputAction action = GetAction(actionName);
            // Works while inactive, since it only validates the index and reads the binding's
            // display string.
            ValidateBindingIndex(action, bindingIndex);
            return action.GetBindingDisplayString(bindingIndex);
        }

        public void StartRebind(string actionName, int bindingIndex, Action<string> onComplete, Action onCancel)
        {
            ThrowIfDisposed();
            if (IsRebinding) throw new InvalidOperationException("A rebinding operation is already running.");
            if (!IsActive) throw new InvalidOperationException("Input provider must be active.");
            InputAction action = GetAction(actionName);
            ValidateBindingIndex(action, bindingIndex);
            InputBinding binding = action.bindings[bindingIndex];
            // A composite header has no control of its own; its part bindings follow it at the
            // next indices and are the ones to rebind.
            if (binding.isComposite) throw new InvalidOperationException("Cannot rebind a composite header. Select one of its part bindings.");
            // The map's enabled state is captured before disabling, and both callbacks and the
            // catch block use it to decide whether to re-enable.
            bool restoreMap = _currentMap.enabled;
            _currentMap.Disable();
            // If building or starting the operation throws, the catch disposes it, clears the
            // field, re-enables the map when it was enabled, and rethrows.
            try
            {
                // Escape cancels the rebind; on completion the caller receives the action's
                // updated display string for that index.
                _rebindOperation = action.PerformInteractiveRebinding(bindingIndex).WithCancelingThrough("<Keyboard>/escape")
                    .OnComplete(operation => { FinishRebind(operation, restoreMap); onComplete?.Invoke(action.GetBindingDisplayString(bindingIndex)); })
                    .OnCancel(operation => { FinishRebind(operation, restoreMap); onCancel?.Invoke(); });
                _rebindOperation.Start();
            }
            catch { _rebindOperation?.Dispose(); _rebindOperation = null; if (restoreMap && !_disposed) _currentMap.Enable(); throw; }
        }

        /// <summary>
        /// Cancel goes through the OnCancel callback registered in StartRebind, which calls
        /// FinishRebind; with no operation running it does nothing.
        /// </summary>
        public void CancelRebind() => _rebindOperation?.Cancel();

        public void ResetBinding(string actionName, int bindingIndex)
        {
            ThrowIfDisposed();
            if (IsRebinding) throw new InvalidOperationException("Cannot reset binding during rebinding.");
            InputAction action = GetAction(actionName);
            ValidateBindingIndex(action, bindingIndex);
            // Removing the override restores the binding path from the cloned asset, undoing a
            // completed StartRebind.
            action.RemoveBindingOverride(bindingIndex);
        }

        public void Dispose()
        {
            if (_disposed) return;
            if (IsRebinding) CancelRebind();
            Deactivate();
            // The flag is set after Deactivate and before destroying the asset, so a FinishRebind
            // that runs afterwards skips re-enabling the map.
            _disposed = true;
            // Destroy is used in play mode; outside it Unity requires DestroyImmediate.
            if (_runtimeAsset != null) { if (Application.isPlaying) UnityEngine.Object.Destroy(_runtimeAsset); else UnityEngine.Object.DestroyImmediate(_runtimeAsset); }
        }

        private void FinishRebind(InputActionRebindingExtensions.RebindingOperation operation, bool restoreMap)
        {
            // Ignores callbacks from an operation that is no longer the current one, so a stale
            // completion can't clear a newer rebind.
            if (_rebindOperation != operation) return;
            // The field is cleared before Dispose, so IsRebinding is already false when the
            // caller's callback runs right after this method.
            _rebindOperation = null;
            operation.Dispose();
            if (restoreMap && !_disposed) _currentMap.Enable();
        }

        private InputAction GetAction(string actionName)
        {
            ThrowIfDisposed();
            if (string.IsNullOrWhiteSpace(actionName)) throw new ArgumentException("Action name cannot be empty.", nameof(actionName));
            if (_currentMap == null) throw new InvalidOperationException("No input profile configured.");
            InputAction action = _currentMap.FindAction(actionName, false);
            if (action == null) throw new InvalidOperationException($"Action '{actionName}' not found in map '{_currentMap.name}'.");
            return action;
        }

        private static void ValidateBindingIndex(InputAction action, int bindingIndex)
        {
            // Valid range is 0 to Count - 1: an action with 5 bindings accepts indices 0 through
            // 4.
            if (bindingIndex < 0 || bindingIndex >= action.bindings.Count) throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Action '{action.name}' has {action.bindings.Count} bindings.");
        }

        /// <summary>
        /// Returns null instead of throwing for a missing action, which makes every cached action
        /// optional in a map.
        /// </summary>
        private static InputAction FindOptional(InputActionMap map, string actionName) => string.IsNullOrWhiteSpace(actionName) ? null : map.FindAction(actionName, false);
        /// <summary>
        /// Compares the expected control type string, so an action with no expected control type
        /// set is rejected as well.
        /// </summary>
        private static void ValidateVector2(InputAction action, string name) { if (action != null && action.expectedControlType != "Vector2") throw new InvalidOperationException($"Action '{name}' must use Vector2."); }
        /// <summary>
        /// Only Button-type actions pass; Value and PassThrough actions are rejected.
        /// </summary>
        private static void ValidateButton(InputAction action, string name) { if (action != null && action.type != InputActionType.Button) throw new InvalidOperationException($"Action '{name}' must use Button."); }
        /// <summary>
        /// Every public method except Deactivate, CancelRebind and Dispose calls this, directly or
        /// through GetAction.
        /// </summary>
        private void ThrowIfDisposed() { if (_disposed) throw new ObjectDisposedException(nameof(NewInputProvider)); }
    }
}
