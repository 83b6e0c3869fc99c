// Stand-in for Unity's Input System package (InputBinding, InputActionType): written for this
// project, not the package's code.
namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button
    }

    /// <summary>
    /// One binding of an action. A composite header has no control of its own, and its parts
    /// follow it in the action's list.
    /// </summary>
    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;
    }
}
