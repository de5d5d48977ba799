/*
 * Tutorial trigger that shows a localized tip next to a UI element. When the action starts, the
 * target names from the screen and window TipData lists are copied into string lists for the
 * shared lookup. On each GUI event the found element is compared with the previous one; on a
 * change the old tip is removed, the TipData entry for the returned path is found, and a
 * TutorialTip widget is loaded, configured and shown at that entry's screen position.
 */
using System;
using System.Collections.Generic;
using Core;
using Data;
using GameGUI;
using UnityEngine;

namespace Game.Quest
{
    using ScreenPosition = TutorialTip.ScreenPosition;

	[ActionAttribute("show_tip")]
	public class ShowTipAction : ShowTutorialObjectAction
    {
        private readonly ILocalization _localization;
        private ShowTipActionData _data;

        /// <summary>
        /// Filled in actionStart; until then they are empty, so a lookup finds nothing.
        /// </summary>
        private List<string> screensName = new List<string>();
        private List<string> dialogsName = new List<string>();

		public ShowTipAction(ILocalization localization, ILog log, IEventDispatcher eventDispatcher, IGUIManager guiManager, IGUILoader guiLoader)
            : base(log, eventDispatcher, guiManager, guiLoader)
		{
			_localization = localization;
		}

        private ShowTipActionData data
        {
            get
            {
                if (_data == null)
                {
                    _data = _actionData as ShowTipActionData;
                }
                return _data;
            }
        }

        protected override string objectName
        {
            get
            {
                return data.tipId;
            }
        }

        protected override string destroyEventName
        {
            get
            {
                return "tip_remove";
            }
        }

        protected override void actionStart()
        {
            base.actionStart();

			screensName = data.targetInScreens.ConvertAll<string>(new Converter<ShowTipActionData.TipData, string>(tipData =>
			{
				return tipData.targetName;
			}));

			dialogsName = data.targetInWindows.ConvertAll<string>(new Converter<ShowTipActionData.TipData, string>(tipData =>
			{
				return tipData.targetName;
			}));
        }

        protected override void eventExecuted(object obj)
        {
            string path = string.Empty;
            GameObject displayedTipObject = findObjectFromLists(screensName, dialogsName, out path);

            // With the same result both times nothing is rebuilt, but when both are null any tip
            // still left is removed.
            if (_target == displayedTipObject)
            {
                if (displayedTipObject == null)
                {
                    destroyObject();
                }
                return;
            }
            
            destroyObject();
            _target = displayedTipObject;
            
            if (_target == null)
            {
                return;
            }
            
			ShowTipActionData.TipData tipData = getTipData(path);

            if (tipData == null)
            {
                return;
            }

			_log.Log(LogTag, string.Format("[{3}] show on '{0}' at '{1}' with '{2}'", tipData.targetName, tipData.position, data.descriptionLocale, SubTag));

			string description = _localization.localizedOrKey(data.descriptionLocale);

			// With linkToObject false the widget is loaded with a null parent instead of under the
			// target's transform.
			var tutorialTip = _guiLoader.loadWidget<TutorialTip>(data.linkToObject ? _target.transform : null);
			
			tutorialTip.priority = data.priority;
			tutorialTip.hideOnClick = data.hideOnClick;
			tutorialTip.linkedTutorObjName = data.linkedTutorObjName;
			tutorialTip.show(tipData.position, description, data.positionOffset.toVector());

			_currentTutorialObject = tutorialTip.gameObject;

            _currentTutorialObject.name = objectName;
        }

		/// <summary>
		/// Window entries must match the path exactly, while screen entries match when their name
		/// contains the path, because for screens the shared lookup can return a sub-path of the
		/// link rather than the link itself. An empty path gives null.
		/// </summary>
		private ShowTipActionData.TipData getTipData(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

			var ret = data.targetInWindows.Find(tipData => tipData.targetName == path);

            if (ret == null)
            {
				ret = data.targetInScreens.Find(tipData => tipData.targetName.Contains(path));
            }

            return ret;
        }
	}
}
