/*
 * Tutorial trigger that shows an animated hand over a UI element. On each GUI event it looks up
 * the target, first among active objects and then among inactive ones as well, and when the result
 * differs from the previous target it destroys the old hand and loads a TutorialHand widget under
 * the new one.
 */
using System.Collections.Generic;
using Core;
using GameGUI;
using UnityEngine;

namespace Game.Quest
{
	[ActionAttribute("show_hand")]
	public class ShowTutorialHandAction : ShowTutorialObjectAction
    {
        private ShowTutorialHandActionData _data;
        
        private List<string> screensName = new List<string>();
        private List<string> dialogsName = new List<string>();

		public ShowTutorialHandAction(ILog log, IEventDispatcher eventDispatcher, IGUIManager guiManager, IGUILoader guiLoader)
            : base(log, eventDispatcher, guiManager, guiLoader)
		{
		}

        private ShowTutorialHandActionData data
        {
            get
            {
                if (_data == null)
                {
                    _data = _actionData as ShowTutorialHandActionData;
                }
                return _data;
            }
        }

        protected override string objectName
        {
            get
            {
                return data.tutorialHandId;
            }
        }

        protected override string destroyEventName
        {
            get
            {
                return "hand_remove";
            }
        }

		protected override void eventExecuted(object obj)
		{
            string path = string.Empty;
            // When parentObjectName is set, the shared lookup searches only that path and ignores
            // the screen and window lists.
            GameObject displayedObject = findObjectFromLists(screensName, dialogsName, out path, data.parentObjectName);

            if (displayedObject == null)
            {
                // The second lookup passes onlyActive false, so a target that is currently
                // inactive can still get the hand.
                displayedObject = findObjectFromLists(screensName, dialogsName, out path, data.parentObjectName, false);
            }

            if (displayedObject == _target)
            {
                return;
            }

            destroyObject();
            _target = displayedObject;

            if (_target != null)
            {
                _log.LogFormat(SubTag, "show hand for '{0}'", _target.name);
                // The hand is parented to the target's transform, so it moves with the target and
                // is destroyed along with it.
                TutorialHand tutorialHand = _guiLoader.loadWidget<TutorialHand>(_target.transform);
                tutorialHand.objectPriority = data.priority;
                tutorialHand.show(data.animationType, data.position, data.offset.toVector());
                _currentTutorialObject = tutorialHand.gameObject;
                _currentTutorialObject.name = objectName;
            }
		}
	}
}
