// Stand-in for Unity's uGUI (UnityEngine.UI.Text): written for this project, not Unity's code.
namespace UnityEngine.UI
{
    /// <summary>
    /// A label. Nothing is drawn here: UIHost.VisibleTexts reads what would be on screen.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Text : MonoBehaviour
    {
        [SerializeField] private string _text = string.Empty;
        [SerializeField] private Color _color = Color.white;

        public string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }
}
