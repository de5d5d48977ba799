using UnityEngine;

namespace GameGUI
{
    /// <summary>
    /// Loads GUI prefabs named after their component type.
    /// </summary>
    public interface IGUILoader
    {
        T loadPanel<T>(Transform parent = null) where T : class;
        T loadDialog<T>(Transform parent = null) where T : class;
        T loadWidget<T>(Transform parent = null, bool ignoreParent = false) where T : class;
        GameObject load(string uiName, UIType type, Transform parent);
        GameObject load(string uiName, string path, Transform parent);
    }

    /// <summary>
    /// Keeps label texts counting down or up.
    /// </summary>
    public interface IGUITimer
    {
        void createUpdateTimer(GUITimerSettings settings);
        void tryRemoveTimer(UnityEngine.UI.Text textField);
        void tryRemoveTimer(TMPro.TextMeshProUGUI textField);
    }
}
