// Stand-in for Unity's uGUI (UnityEngine.UI.Button): written for this project, not Unity's code.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A clickable control. Clicks come from UIHost, which stands in for the event system.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Read-only so that a copy made by Instantiate gets its own event: listeners added at run
        // time are not carried over to copies, as in Unity.
        private readonly ButtonClickedEvent _onClick = new ButtonClickedEvent();

        [SerializeField] private bool _interactable = true;

        public ButtonClickedEvent onClick => _onClick;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }
    }
}
