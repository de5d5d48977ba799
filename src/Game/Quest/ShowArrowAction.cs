/*
 * Tutorial trigger that puts a pointing arrow on a UI element. Each call to eventExecuted looks up
 * the target among the screen and window paths from the data; when the found element differs from
 * the previous one, the old arrow is destroyed and a TutorialArrow widget is loaded under the new
 * target with the data's priority and the found path.
 */
using Core;
using GameGUI;
using UnityEngine;

namespace Game.Quest
{
	[ActionAttribute("show_arrow")]
	public class ShowArrowAction : ShowTutorialObjectAction
    {
        private ShowArrowActionData _data;

		public ShowArrowAction(ILog log, IEventDispatcher eventDispatcher, IGUIManager guiManager, IGUILoader guiLoader)
            : base(log, eventDispatcher, guiManager, guiLoader)
		{
		}

        private ShowArrowActionData data
        {
            get
            {
                // The cast is done once and cached; later reads return the cached data.
                if (_data == null)
                {
                    _data = _actionData as ShowArrowActionData;
                }
                return _data;
            }
        }

        protected override string objectName
        {
            get
            {
                return data.arrowId;
            }
        }

        protected override string destroyEventName
        {
            get
            {
                return "arrow_remove";
            }
        }

		protected override void eventExecuted(object obj)
		{
			string path = string.Empty;
			GameObject displayedObject = findObjectFromLists(data.targetInScreens, data.targetInWindows, out path);
            
            // The same result as last time, including null both times, keeps the arrow already
            // shown, so repeated GUI events do not rebuild it.
            if (_target == displayedObject)
            {
                return;
            }

            _target = displayedObject;
            destroyObject();

            if (_target != null)
            {
				_log.LogFormat(LogTag, "[{1}] show arrow for '{0}'", _target.name, SubTag);
                _currentTutorialObject = (_guiLoader.loadWidget<TutorialArrow>(_target.transform)).gameObject;
                _currentTutorialObject.GetComponent<TutorialArrow>().priority = data.priority;
				_currentTutorialObject.GetComponent<TutorialArrow>().targetElem = path;

                _currentTutorialObject.name = objectName;
            }
		}
	}
}
