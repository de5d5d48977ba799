/*
 * Assigns the global container's UI camera to every canvas under this object. Awake first sorts
 * the serialized canvas as a region canvas. It then assigns the cameras at once if the container
 * instance exists, or else starts a coroutine that polls for it.
 */
using System;
using System.Collections;
using static Game.SceneObjects;
using UnityEngine;

namespace GameGUI {
    public class GUICanvasSetter : MonoBehaviour {
        [SerializeField] Canvas _canvas;

        void Awake() {
            GUIUtils.sort(_canvas, GUIConstant.Sorting.RegionCanvas);

            var globalCanvas = SceneObjectInstance<GUICanvasGlobalContainer>.instance;
            if (globalCanvas != null) {
                doTheJob(globalCanvas);
            }
            else {
                StartCoroutine(waitForCanvas(doTheJob));
            }
        }

        void doTheJob(GUICanvasGlobalContainer globalCanvas) {
            var childrenCanvases = gameObject.GetComponentsInChildren<Canvas>();
            var UICam = globalCanvas.UICamera;
            for (int i = 0; i < childrenCanvases.Length; i++) {
                var child = childrenCanvases[i];
                child.worldCamera = UICam;
            }
        }

        IEnumerator waitForCanvas(Action<GUICanvasGlobalContainer> onDone) {
            GUICanvasGlobalContainer globalCanvas;
            do {
                globalCanvas = SceneObjectInstance<GUICanvasGlobalContainer>.instance;
                // The yield comes after each check, so once the instance is found the callback
                // still waits one more frame before it runs.
                yield return null;
            } while (globalCanvas == null);
            onDone(globalCanvas);
        }
    }
}
