/*
 * Field-less server data; the converter writes it as an empty list and reads an empty list back
 * without logging.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("tutor_stamina_recovery_stop", "Server/Stamin Recovery Stop", "")]
    public class StaminaRecoveryStopAction : BaseActionData
    {
        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public StaminaRecoveryStopAction() : base()
        {
        }
    }
}
