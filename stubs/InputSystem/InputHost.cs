// Stand-in for Unity's Input System package (device state and a host surface in place of real
// devices): written for this project, not the package's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Host surface: sets a device control's value by its path, as a device would report it. The
    /// value belongs to the next frame the engine runs.
    /// </summary>
    public static class InputHost
    {
        /// <summary>
        /// A button or axis. A press past the press point is also offered to running rebinds.
        /// </summary>
        public static void SetControl(string controlPath, float value) =>
            InputState.Set(controlPath, new Vector2(value, 0f), true);

        public static void SetControl(string controlPath, Vector2 value) =>
            InputState.Set(controlPath, value, false);
    }

    /// <summary>
    /// Control values by path. Each control keeps its latest value and the one before it, with the
    /// frame each belongs to, so actions can compare this frame with the previous one.
    /// </summary>
    internal static class InputState
    {
        internal const float PressPoint = 0.5f;

        private sealed class Control
        {
            public Vector2 Value;
            public int Frame;
            public Vector2 PreviousValue;
            public int PreviousFrame;
        }

        private static readonly Dictionary<string, Control> _controls =
            new Dictionary<string, Control>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<InputActionRebindingExtensions.RebindingOperation> _rebinds =
            new List<InputActionRebindingExtensions.RebindingOperation>();

        /// <summary>
        /// The engine is reset between runs, and device state must not outlive it.
        /// </summary>
        static InputState()
        {
            EngineHost.Resetting += Clear;
        }

        internal static void Set(string path, Vector2 value, bool button)
        {
            // Between frames the engine still reports the finished frame, so the value belongs to
            // the next one.
            int frame = Time.frameCount + 1;

            if (!_controls.TryGetValue(path, out Control control))
                _controls[path] = control = new Control();

            if (control.Frame != frame)
            {
                control.PreviousValue = control.Value;
                control.PreviousFrame = control.Frame;
                control.Frame = frame;
            }

            control.Value = value;

            if (button && value.x > PressPoint)
            {
                foreach (InputActionRebindingExtensions.RebindingOperation operation in _rebinds.ToArray())
                    operation.OnControlPressed(path);
            }
        }

        /// <summary>
        /// A mouse delta is movement during one frame, so it reads zero in any other frame.
        /// </summary>
        internal static Vector2 ValueAt(string path, int frame)
        {
            if (string.IsNullOrEmpty(path) || !_controls.TryGetValue(path, out Control control))
                return Vector2.zero;

            bool delta = path.EndsWith("/delta", StringComparison.OrdinalIgnoreCase);

            if (frame >= control.Frame)
                return !delta || frame == control.Frame ? control.Value : Vector2.zero;

            return !delta || frame == control.PreviousFrame ? control.PreviousValue : Vector2.zero;
        }

        internal static void AddRebind(InputActionRebindingExtensions.RebindingOperation operation) =>
            _rebinds.Add(operation);

        internal static void RemoveRebind(InputActionRebindingExtensions.RebindingOperation operation) =>
            _rebinds.Remove(operation);

        private static void Clear()
        {
            _controls.Clear();
            _rebinds.Clear();
        }
    }
}
