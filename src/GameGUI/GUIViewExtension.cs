using System;

namespace GameGUI
{
    public static class GUIViewExtension
    {
        /// <summary>
        /// Runs the action now if the view is ready, otherwise once on its next ready event.
        /// </summary>
        public static void ifOrOnReadyOnce(this IGUIView guiView, Action onReady)
        {
            if (guiView.isReady)
            {
                onReady();
            }
            else
            {
                guiView.onReadyOnce += (x) => onReady();
            }
        }

        public static bool isLoaded(this IGUIView guiView)
        {
            if (guiView == null)
                return false;

            // Any exception, such as a destroyed view or a missing GUIView component, counts as
            // not loaded.
            try
            {
                return guiView.GetComponent<GUIView>().gameObject != null;
            }
            catch
            {
                return false;
            }
        }
    }
}
