/*
 * Extension methods put a button into a waiting state and back. Activation disables the button,
 * hides all children but the first, and adds a square loading indicator. Deactivation re-enables
 * it, destroys children holding a LoadingIndicator and reactivates the rest.
 */
using UnityEngine;
using UnityEngine.UI;
using GameGUI;

namespace UnityEngine.UI
{
    public static class ButtonWaitExtension
    {
        public static void activateButtonWait(this Button button, float sizeDiff = 0)
        {
            var loader = TheGame.ioc.getClass<IGUILoader>();

            button.interactable = false;
            int childCount = button.transform.childCount;
            // Only child 0 stays active, and the indicator is loaded after this loop, so the loop
            // does not hide it.
            for (int i = childCount - 1; i >= 0; i--)
                button.transform.GetChild(i).gameObject.SetActive(i == 0);
            var waitAnimation = loader.loadWidget<LoadingIndicator>(button.transform);
            
            var size = button.GetComponent<RectTransform>().rect.size;
            // The side is the smaller button dimension plus sizeDiff, so a 200x60 button with
            // sizeDiff -10 gets a 50x50 indicator.
            var dim = Mathf.Min(size.x, size.y) + sizeDiff;
            waitAnimation.GetComponent<RectTransform>().sizeDelta = new Vector2(dim, dim);
        }

        public static void deactivateButtonWait(this Button button)
        {
            button.interactable = true;
            int childCount = button.transform.childCount;
            for (int i = childCount - 1; i >= 0; i--)
            {
                var child = button.transform.GetChild(i).gameObject;
                var loadingIndicator = child.GetComponent<LoadingIndicator>();
                if (loadingIndicator != null)
                    MonoBehaviour.Destroy(child);
                else
                    child.SetActive(true);
            }
        }
    }
}
