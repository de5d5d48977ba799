/*
 * Client data for AllDialogsClosedTrigger under the shared key close_all_dialogs_trigger; both
 * bools are written to the quest file as 1 or 0.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("close_all_dialogs_trigger", "UI/Trigger/Close All Dialogs Trigger", "")]
    public class AllDialogsClosedTriggerData : BaseActionData
    {
        [ActionField("Only if opened:", 0, 75)]
        public bool onlyIfOpened;
        [ActionField("Auto end:", 1, 75)]
        public bool autoEnd = true;

        /// <summary>
        /// autoEnd overrides the base isActionAutoEnd and defaults to true.
        /// </summary>
        public override bool isActionAutoEnd { get { return autoEnd; } }
        public override QuestActionType actionType { get { return QuestActionType.client; } }

        public AllDialogsClosedTriggerData() : base()
        {
        }
    }
}
