// Stand-in for Unity's uGUI event system: the host surface through which the example and the
// tests click buttons and read the screen. Written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        /// <summary>
        /// Clicks the button as a pointer would: only when it is active, enabled and interactable,
        /// and no enabled CanvasGroup above it turns off interaction or raycasts. Returns whether
        /// it clicked.
        /// </summary>
        public static bool Click(Button button)
        {
            if (!IsClickable(button))
                return false;

            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Clicks the first clickable button whose object has the given name.
        /// </summary>
        public static bool Click(string buttonName)
        {
            foreach (Button button in Object.FindObjectsByType<Button>())
            {
                if (button.name == buttonName && IsClickable(button))
                {
                    button.onClick.Invoke();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The text of every active, enabled label that shows any.
        /// </summary>
        public static string[] VisibleTexts()
        {
            var texts = new List<string>();

            foreach (Text label in Object.FindObjectsByType<Text>())
            {
                if (label.isActiveAndEnabled && !string.IsNullOrEmpty(label.text))
                    texts.Add(label.text);
            }

            return texts.ToArray();
        }

        private static bool IsClickable(Button button)
        {
            if (button == null || !button.isActiveAndEnabled || !button.interactable)
                return false;

            for (Transform node = button.transform; node != null; node = node.parent)
            {
                foreach (CanvasGroup group in node.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && (!group.interactable || !group.blocksRaycasts))
                        return false;
                }
            }

            return true;
        }
    }
}
