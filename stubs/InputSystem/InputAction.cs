// Stand-in for Unity's Input System package (InputAction): written for this project, not the
// package's code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Reads the controls its bindings name, through their overrides. It reads nothing while its
    /// map is disabled.
    /// </summary>
    public sealed class InputAction
    {
        private readonly InputBinding[] _bindings;
        private readonly ReadOnlyCollection<InputBinding> _readOnlyBindings;

        internal InputActionMap _map;

        internal InputAction(string name, InputActionType type, string expectedControlType, InputBinding[] bindings)
        {
            this.name = name;
            this.type = type;
            this.expectedControlType = expectedControlType;
            _bindings = bindings;
            _readOnlyBindings = Array.AsReadOnly(_bindings);
        }

        public string name { get; }
        public InputActionType type { get; }
        public string expectedControlType { get; }
        public IReadOnlyList<InputBinding> bindings => _readOnlyBindings;
        internal bool enabled => _map != null && _map.enabled;

        /// <summary>
        /// The game reads only 2D values.
        /// </summary>
        public T ReadValue<T>() where T : struct => (T)(object)(enabled ? ValueAt(Time.frameCount) : Vector2.zero);

        public bool IsPressed() => enabled && IsActuated(Time.frameCount);

        public bool WasPressedThisFrame() => Changed(true);

        public bool WasReleasedThisFrame() => Changed(false);

        internal void SetOverride(int bindingIndex, string path) => _bindings[bindingIndex].overridePath = path;

        internal InputAction Clone() =>
            new InputAction(name, type, expectedControlType, (InputBinding[])_bindings.Clone());

        /// <summary>
        /// A change counts only in a frame after the map was enabled: a press handled before the
        /// map was enabled in the same frame is not seen again.
        /// </summary>
        private bool Changed(bool pressed)
        {
            int frame = Time.frameCount;

            if (!enabled || _map._enabledFrame >= frame)
                return false;

            return IsActuated(frame) == pressed && IsActuated(frame - 1) != pressed;
        }

        private bool IsActuated(int frame) => ValueAt(frame).magnitude > InputState.PressPoint;

        /// <summary>
        /// With several bindings the most actuated one wins.
        /// </summary>
        private Vector2 ValueAt(int frame)
        {
            Vector2 best = Vector2.zero;

            for (int i = 0; i < _bindings.Length; i++)
            {
                if (_bindings[i].isPartOfComposite)
                    continue;

                Vector2 value = _bindings[i].isComposite
                    ? CompositeAt(i, frame)
                    : InputState.ValueAt(_bindings[i].effectivePath, frame);

                if (value.sqrMagnitude > best.sqrMagnitude)
                    best = value;
            }

            return best;
        }

        /// <summary>
        /// A 2D vector from its up/down/left/right parts, not normalized: diagonal keys give (1, 1).
        /// </summary>
        private Vector2 CompositeAt(int header, int frame)
        {
            float up = 0f, down = 0f, left = 0f, right = 0f;

            for (int i = header + 1; i < _bindings.Length && _bindings[i].isPartOfComposite; i++)
            {
                float value = InputState.ValueAt(_bindings[i].effectivePath, frame).x;

                switch (_bindings[i].name?.ToLowerInvariant())
                {
                    case "up": up = Mathf.Max(up, value); break;
                    case "down": down = Mathf.Max(down, value); break;
                    case "left": left = Mathf.Max(left, value); break;
                    case "right": right = Mathf.Max(right, value); break;
                }
            }

            return new Vector2(right - left, up - down);
        }
    }
}
