/*
 * Server data whose single enum field picks quest_finish, quest_fail or quest_cancel; the
 * converter stores the bare value and reads it back with Enum.Parse.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("cmd", "Server/Quest Command", "")]
    public class QuestFinishAction : BaseActionData
    {
        [ActionField("Command Name:", 0, 75)]
        public QuestCmdType cmdType;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public QuestFinishAction() : base(){}

        public enum QuestCmdType
        {
            quest_finish,
            quest_fail,
            quest_cancel
        }

    }
}
