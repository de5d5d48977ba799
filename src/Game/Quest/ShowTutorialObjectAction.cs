/*
 * Shared base for the arrow, tip and hand triggers. Execute subscribes to the subclass's removal
 * event, runs eventExecuted once at once and then ends the action; triggersName names the dialog
 * and screen events handed to the base trigger. findObjectFromLists picks the target from the
 * current view, and destroyObject removes the widget made for it. Shutdown unsubscribes and
 * removes the widget.
 */
using System;
using System.Collections.Generic;
using Core;
using GameGUI;
using UnityEngine;

namespace Game.Quest
{
    public abstract class ShowTutorialObjectAction : BaseTrigger
    {
        protected readonly IGUIManager _guiManager;
        protected readonly IGUILoader _guiLoader;

        /// <summary>
        /// The last element found; subclasses compare new lookups with it to skip rebuilding when
        /// it has not changed.
        /// </summary>
        protected GameObject _target;
        /// <summary>
        /// The widget made for _target. Subclasses call destroyObject before making a new one, so
        /// one widget is kept per trigger.
        /// </summary>
        protected GameObject _currentTutorialObject;

        protected abstract string objectName { get; }
        protected abstract string destroyEventName { get; }

        public ShowTutorialObjectAction(ILog log, IEventDispatcher eventDispatcher, IGUIManager guiManager, IGUILoader guiLoader)
            : base(log, eventDispatcher)
        {
            _guiManager = guiManager;
            _guiLoader = guiLoader;
        }

        protected override string[] triggersName
        {
            get
            {
                return new[] {
					"dialog_ready",
					"dialog_closed",
					"screen_ready",
					"otherui_refreshed"
				};
            }
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            
            _eventDispatcher.addEventListener(destroyEventName, onObjectRemove);
			
			Debug.LogWarningFormat("{0}", SubTag);
			eventExecuted(null);
			actionEnd();
        }

        /// <summary>
        /// When a window is shown, dialogObjects are searched in that window; otherwise
        /// screenObjects are searched in the current screen. A non-empty otherObject bypasses both
        /// lists and is found by fuzzy path alone. For each link rooted at the view, a screen link
        /// without a dot gives the screen's own object; other screen links are searched by their
        /// sub-path and window links by the full link. The first hit wins and its path goes to
        /// resultPath; no hit gives null and an empty path.
        /// </summary>
        protected GameObject findObjectFromLists(List<string> screenObjects, List<string> dialogObjects, out string resultPath, string otherObject = "", bool onlyActive = true)
        {
            GameObject displayedObject = null;
            
            bool isNowDialogShown = _guiManager.currentWindow != null && _guiManager.currentWindow.isShowed;

            List<string> viewLinks = isNowDialogShown ? dialogObjects : screenObjects;

            // True when no window is shown, that is, when the current screen is the view searched.
            bool isWindow = (_guiManager.currentWindow == null || !_guiManager.currentWindow.isShowed);
            IGUIView view = isWindow ? (IGUIView)_guiManager.currentScreen : _guiManager.currentWindow;

            resultPath = string.Empty;

            if (!string.IsNullOrEmpty(otherObject))
            {
                GameObject obj = Platform.SceneUtils.objectByFuzzyPath(otherObject, null, onlyActive);
                if (obj != null)
                {
                    displayedObject = obj;
                    resultPath = otherObject;
                }
            }
            else
            {
                for (int i = 0; i < viewLinks.Count; i++)
                {
                    string link = viewLinks[i];
                    if (Platform.SceneUtils.isRootOfPath(view, link))
                    {
                        if (isWindow && !link.Contains("."))
                        {
                            displayedObject = view.GetComponent<GUIView>().gameObject;
                            resultPath = link;
                            break;
                        }

                        string searchPath = isWindow ? Platform.SceneUtils.subPath(link) : link;
                        GameObject objectToDisplay = Platform.SceneUtils.objectByFuzzyPath(searchPath, null, onlyActive);
                        if (objectToDisplay != null)
                        {
                            displayedObject = objectToDisplay;
                            resultPath = searchPath;
                            break;
                        }
                    }
                }
            }

            return displayedObject;
        }

        /// <summary>
        /// Tips that are active in the hierarchy are hidden through TutorialTip.hide; inactive tips
        /// and any other widget are destroyed directly.
        /// </summary>
        protected void destroyObject()
        {
            if (_currentTutorialObject != null)
            {
                TutorialTip tutorialTip = _currentTutorialObject.GetComponent<TutorialTip>();
                if (tutorialTip != null)
                {
                    if (_currentTutorialObject.activeInHierarchy && _currentTutorialObject.activeSelf)
                    {
                        tutorialTip.hide();
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(_currentTutorialObject);
                    }
                }
                else
                {
                    UnityEngine.Object.Destroy(_currentTutorialObject);
                }
            }
        }

        /// <summary>
        /// The event carries an object name, and only a name equal to this trigger's objectName
        /// shuts it down, so other arrows, tips or hands stay.
        /// </summary>
        private void onObjectRemove(object objectName)
        {
            if (this.objectName == objectName as string)
            {
                hardShutdown();
            }
        }

        protected override void shutdownActions()
        {
            base.shutdownActions();

            _eventDispatcher.removeEventListener(destroyEventName, onObjectRemove);
            destroyObject();
        }
    }
}
