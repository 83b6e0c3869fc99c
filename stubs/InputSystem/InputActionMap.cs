// Stand-in for Unity's Input System package (InputActionMap): written for this project, not the
// package's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A named set of actions enabled and disabled together.
    /// </summary>
    public sealed class InputActionMap
    {
        private readonly List<InputAction> _actions;

        /// <summary>
        /// The frame count when the map was last enabled, so presses before it are not reported.
        /// </summary>
        internal int _enabledFrame;

        internal InputActionMap(string name, List<InputAction> actions)
        {
            this.name = name;
            _actions = actions;

            foreach (InputAction action in _actions)
                action._map = this;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = _actions.Find(action => string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));

            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'.", nameof(actionNameOrId));

            return found;
        }

        public void Enable()
        {
            if (enabled)
                return;

            enabled = true;
            _enabledFrame = Time.frameCount;
        }

        public void Disable() => enabled = false;

        /// <summary>
        /// Enabled state is runtime state, so a copy starts disabled.
        /// </summary>
        internal InputActionMap Clone() => new InputActionMap(name, _actions.ConvertAll(action => action.Clone()));
    }
}
