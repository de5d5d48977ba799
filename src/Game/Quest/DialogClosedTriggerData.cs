/*
 * Client data for DialogClosedTrigger: the dialog's name plus two flags that the trigger reads in
 * Execute.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("close_dialog_trigger", "UI/Trigger/Close Dialog Trigger", "")]
    public class DialogClosedTriggerData : BaseActionData
    {
        [ActionField("Dialog Id:", 0, 75)]
        public string dialogId;
        [ActionField("Only if opened:", 1, 75)]
        public bool onlyIfOpened;
        [ActionField("Auto end:", 2, 75)]
        public bool autoEnd = true;

        public override QuestActionType actionType { get { return QuestActionType.client; } }
        /// <summary>
        /// autoEnd defaults to true; when it is false the trigger keeps listening after firing for
        /// a dialog that was not open.
        /// </summary>
        public override bool isActionAutoEnd{ get{ return autoEnd;} }

        public DialogClosedTriggerData() : base()
        {
        }
    }
}
