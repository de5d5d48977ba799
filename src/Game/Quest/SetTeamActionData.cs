/*
 * Server data carrying one list of team entries; as the only field the list is stored bare, and
 * each element is read back as a string.
 */
using GraphEditor;
using System.Collections.Generic;

namespace Game.Quest
{
    [ActionData("set_team", "Server/Set Team", "Set player team")]
    public class SetTeamActionData : BaseActionData
    {
        [ActionField("Team:", 0, 75)]
        public List<string> team = new List<string>();

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public SetTeamActionData() : base()
        {
        }
    }
}
