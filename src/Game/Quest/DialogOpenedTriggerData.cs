/*
 * Client data for DialogOpenedTrigger; the three bools are stored as 1 or 0 in a four-item list,
 * with waitReady and isAutoEnd defaulting to true.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("open_dialog_trigger", "UI/Trigger/Open Dialog Trigger", "")]
    public class DialogOpenedTriggerData : BaseActionData
    {
        [ActionField("Dialog Id:", 0, 75)]
        public string dialogId;

        [ActionField("Pre-show:", 1, 75)]
        public bool preshow;

        [ActionField("Wait ready:", 2, 75)]
        public bool waitReady = true;

        [ActionField("Auto end", 3, 75)]
        public bool isAutoEnd = true;

        public override QuestActionType actionType { get { return QuestActionType.client; } }
        /// <summary>
        /// isAutoEnd feeds isActionAutoEnd, which the trigger checks when the dialog is already
        /// open.
        /// </summary>
        public override bool isActionAutoEnd{ get{ return isAutoEnd;} }

        public DialogOpenedTriggerData() : base()
        {
        }
    }
}
