/*
 * Data for the show-tip action. Each TipData pairs a target path with the screen position the tip
 * takes around it, and separate lists serve screens and windows. The other fields set the
 * localized text id, the tip object's name, an offset, a priority, hiding on click, parenting to
 * the target and a linked tutorial object name.
 */
using System;
using System.Collections.Generic;
using Core;
using GameGUI;
using Data;

namespace Game.Quest
{
	[ActionDataAttribute("show_tip", "UI/Tutorial Tip/Show", "")]
    public class ShowTipActionData : BaseActionData
    {
        [Serializable]
        public class TipData
        {
            public string targetName;
            public TutorialTip.ScreenPosition position;
        }

        [ActionFieldAttribute("Description locale id:", 0, 75)]
		public string descriptionLocale;

		[ActionFieldAttribute("Target in screens:", 1, 75)]
		public List<TipData> targetInScreens;

		[ActionFieldAttribute("Target in windows:", 2, 75)]
		public List<TipData> targetInWindows;

		[ActionFieldAttribute("Auto End:", 3, 75)]
        public bool autoEnd;
        
        [ActionFieldAttribute("Tip id:", 4, 75)]
        public string tipId;

		[ActionFieldAttribute("Position offset:", 5, 75)]
		public Position2D positionOffset = new Position2D();

		[ActionFieldAttribute("Priority:", 6, 75)]
		public int priority = -1;

		[ActionFieldAttribute("Hide On Click:", 7, 75)]
		public bool hideOnClick = true;

		/// <summary>
		/// When true the tip is loaded as a child of the found target; when false it is loaded with
		/// no parent.
		/// </summary>
		[ActionFieldAttribute("Link To Object:", 8, 75)]
		public bool linkToObject = false;

		[ActionFieldAttribute("Linked Tutor Obj. Name:", 9, 75)]
		public string linkedTutorObjName = null;

        public ShowTipActionData()
            : base()
        {
            // empty constructor for work with Windows8 platform
        }

        public override bool isActionAutoEnd
        {
            get
            {
                return false;
            }
        }

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
	}
}
