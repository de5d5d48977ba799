/*
 * Data for the show-hand action: the hand id, which becomes the hand object's name and is matched
 * by hand_remove events, the object path to attach to, and the animation, offset, anchor and
 * priority passed to TutorialHand.
 */
using System;
using Core;
using GameGUI;
using Data;

namespace Game.Quest
{
	[ActionDataAttribute("show_hand", "UI/Tutorial Hand/Show", "")]
    public class ShowTutorialHandActionData : BaseActionData
    {
        [ActionFieldAttribute("Hand Id:", 0, 75)]
        public string tutorialHandId;

        [ActionFieldAttribute("Object Name:", 1, 75)]
        public string parentObjectName;

        [ActionFieldAttribute("Animation Type:", 2, 75)]
        public TutorialHand.HandAnimation animationType;

        [ActionFieldAttribute("Hand Offset:", 3, 75)]
        public Position2D offset = new Position2D();

        [ActionFieldAttribute("Anchor Position:", 4, 75)]
        public TutorialHand.AnchorsPosition position;

		/// <summary>
		/// Stays -1 when no priority is set in the editor; copied to the hand's objectPriority.
		/// </summary>
		[ActionFieldAttribute("Priority:", 5, 75)]
		public int priority = -1;

        public ShowTutorialHandActionData()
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
