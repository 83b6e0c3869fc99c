// Stand-in for Unity's uGUI event system: the host surface through which the example and the
// tests click buttons and read the screen. Written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public static class UIHost
    {
        /// <summary>
        /// Clicks the first button with the given name that a pointer could click: active, enabled
        /// and interactable, with no CanvasGroup drawn over it blocking raycasts. Returns whether
        /// it clicked.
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
            if (!button.isActiveAndEnabled || !button.interactable)
                return false;

            bool passed = false;
            foreach (GameObject root in button.gameObject.scene.GetRootGameObjects())
            {
                if (Covers(root.transform, button.transform, ref passed))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Whether a raycast-blocking CanvasGroup comes after the button in the hierarchy under
        /// the node: as on one canvas, what comes later is drawn on top.
        /// </summary>
        private static bool Covers(Transform node, Transform button, ref bool passed)
        {
            if (passed && node.TryGetComponent(out CanvasGroup group) && group.isActiveAndEnabled && group.blocksRaycasts)
                return true;

            passed |= node == button;
            foreach (Transform child in node)
            {
                if (Covers(child, button, ref passed))
                    return true;
            }

            return false;
        }
    }
}
