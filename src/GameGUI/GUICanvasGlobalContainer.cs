/*
 * Holds references to the shared UI camera and the global overlay parts. Start sets the sorting of
 * the topping and main canvases and activates the UI camera, skipping each one that is unassigned.
 * A static property finds the scene canvas named GlobalCanvas and caches it.
 */
using UnityEngine;

namespace GameGUI {
    public class GUICanvasGlobalContainer : MonoBehaviour {
        public Camera UICamera;

        [SerializeField] DebugPanelController debugPanel;
        [SerializeField] FPSCounter fpsCounter;

        public LetterBox letterBox;
        public StatsPanel statsPanel;
        public Canvas _canvas;
        public Canvas _toppingContainer;
        public Transform notificationQueue;

        static Canvas _globalCanvas;

        public static Canvas globalCanvas {
            get {
                // Searches again when nothing is cached or when the cached canvas's GameObject has
                // been destroyed, which Unity's bool conversion reports as false.
                if (_globalCanvas == null || !_globalCanvas.gameObject)
                    _globalCanvas = Platform.SceneUtils.objectByName<Canvas>("GlobalCanvas");

                return _globalCanvas;
            }
        }

        void Start() {
            if (_toppingContainer != null) {
                GUIUtils.sort(_toppingContainer, GUIConstant.Sorting.BlockingObjects);
            }

            if (_canvas != null) {
                GUIUtils.sort(_canvas, GUIConstant.Sorting.GlobalCanvas);
            }
            
            if (UICamera != null) {
                UICamera.gameObject.SetActive(true);
            }
        }
    }

}
