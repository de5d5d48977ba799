/*
 * Makes this object the selected UI element while it exists. Start records what the current
 * EventSystem has selected and then selects this object. OnDestroy hands selection back to the
 * recorded object, which may be null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameGUI {
    /**
     *  Trying to fix EventSystem's bug: multiple EventSystems conflict to each other after one of them destroyed.
     */
    public class DefaultButton : MonoBehaviour {
        GameObject _previouslySelectedGameObject;

        void Start() {
            _previouslySelectedGameObject = EventSystem.current.currentSelectedGameObject;
            setDefaultButton(gameObject);
        }

        void OnDestroy() {
            setDefaultButton(_previouslySelectedGameObject);
        }

        static void setDefaultButton(GameObject defaultGameObject) {
            var eventSystem = EventSystem.current;
            // With no current EventSystem, nothing is logged and the selection is left unchanged.
            if (eventSystem == null) {
                return;
            }

            Debug.LogFormat("[DefaultButton] Default button: {0}", defaultGameObject == null? "(null)" : defaultGameObject.name);
            eventSystem.SetSelectedGameObject(defaultGameObject);
        }
    }
}
