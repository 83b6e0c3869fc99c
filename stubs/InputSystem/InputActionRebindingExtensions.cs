// Stand-in for Unity's Input System package (binding display strings, overrides and interactive
// rebinding): written for this project, not the package's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        private static readonly string[] _vectorPartOrder = { "up", "left", "down", "right" };

        /// <summary>
        /// A control's readable name ("E", "Left Button"). A composite header shows its parts, a 2D
        /// vector in up/left/down/right order ("W/A/S/D").
        /// </summary>
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex)
        {
            IReadOnlyList<InputBinding> bindings = action.bindings;

            if (!bindings[bindingIndex].isComposite)
                return ControlDisplayName(bindings[bindingIndex].effectivePath);

            var parts = new List<InputBinding>();

            for (int i = bindingIndex + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
                parts.Add(bindings[i]);

            return string.Join("/", parts.OrderBy(part => PartRank(part.name)).Select(part => ControlDisplayName(part.effectivePath)));
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) =>
            action.SetOverride(bindingIndex, null);

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex) =>
            new RebindingOperation(action, bindingIndex);

        /// <summary>
        /// Parts not of a 2D vector keep their order, after the known ones.
        /// </summary>
        private static int PartRank(string partName)
        {
            int rank = Array.IndexOf(_vectorPartOrder, partName?.ToLowerInvariant());
            return rank < 0 ? _vectorPartOrder.Length : rank;
        }

        /// <summary>
        /// The last path segment in words: "leftShift" becomes "Left Shift", "e" becomes "E".
        /// </summary>
        private static string ControlDisplayName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            string control = path.Substring(path.LastIndexOf('/') + 1);
            var text = new StringBuilder();

            for (int i = 0; i < control.Length; i++)
            {
                if (i > 0 && char.IsUpper(control[i]))
                    text.Append(' ');

                text.Append(i == 0 ? char.ToUpperInvariant(control[i]) : control[i]);
            }

            return text.ToString();
        }

        /// <summary>
        /// Waits for the next button pressed through the host, makes it the binding's override and
        /// completes, or cancels when it is the canceling control.
        /// </summary>
        public sealed class RebindingOperation : IDisposable
        {
            private readonly InputAction _action;
            private readonly int _bindingIndex;
            private string _cancelPath;
            private Action<RebindingOperation> _onComplete;
            private Action<RebindingOperation> _onCancel;
            private bool _started;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                _action = action;
                _bindingIndex = bindingIndex;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                _cancelPath = binding;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                _onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                _onCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                _started = true;
                InputState.AddRebind(this);
                return this;
            }

            public void Cancel()
            {
                if (!_started)
                    return;

                Stop();
                _onCancel?.Invoke(this);
            }

            public void Dispose() => Stop();

            internal void OnControlPressed(string path)
            {
                if (!_started)
                    return;

                if (string.Equals(path, _cancelPath, StringComparison.OrdinalIgnoreCase))
                {
                    Cancel();
                    return;
                }

                Stop();
                _action.SetOverride(_bindingIndex, path);
                _onComplete?.Invoke(this);
            }

            private void Stop()
            {
                _started = false;
                InputState.RemoveRebind(this);
            }
        }
    }
}
