using UnityEngine;
using UnityEngine.UI;

namespace GameGUI {
    /// <summary>
    /// Plays the object's Animation every time the skip prompt is enabled.
    /// </summary>
    public class TapToSkip : GUIView {

        void OnEnable() {
            gameObject.GetComponent<Animation>().Play();  
        }
    }
}
