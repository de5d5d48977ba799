/*
 * Client data for HeroPortraitInteractTrigger; its one enum field is stored bare and read back
 * with Enum.Parse, so a name or a number both work.
 */
using GraphEditor;
using System;
using GameGUI.ListView;

namespace Game.Quest
{
    [ActionData("portrait_interaction", "UI/Trigger/Portrait Interaction Trigger", "")]
    public class HeroPortraitInteractTriggerData : BaseActionData
    {
        [ActionField("Interact Type:", 0, 75)]
        public ItemsListView.ClickType interactType;

        public override QuestActionType actionType { get { return QuestActionType.client; } }

        public HeroPortraitInteractTriggerData() : base(){ }
    }
}
