/*
 * Data for the show-arrow action: target path lists for screens and for windows, an arrow id that
 * becomes the arrow object's name and is matched by arrow_remove events, and a priority copied to
 * the arrow.
 */
using System.Collections.Generic;
using Core;
using GameGUI;
using Data;

namespace Game.Quest
{
	[ActionDataAttribute("show_arrow", "UI/Pointing Arrow/Show", "")]
	public class ShowArrowActionData : BaseActionData
    {
        [ActionFieldAttribute("Target in screens:", 0, 75)]
        public List<string> targetInScreens;

        [ActionFieldAttribute("Target in windows:", 1, 75)]
        public List<string> targetInWindows;

        [ActionFieldAttribute("Auto end:", 2, 75)]
        public bool autoEnd;

        [ActionFieldAttribute("Arrow id:", 3, 75)]
        public string arrowId;

		[ActionFieldAttribute("Priority:", 4, 75)]
		public int priority = -1;

        public ShowArrowActionData()
            : base()
        {
            // empty constructor for work with Windows8 platform
        }

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}

        public override bool isActionAutoEnd
        {
            get
            {
                return false;
            }
        }
    }

}
