/*
 * Server data holding one hero id; with a single field the converter stores the bare string rather
 * than a list.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("hero_delete", "Server/Delete Hero", "Remove Hero XXX from player deck")]
    public class DeleteHeroActionData : BaseActionData
    {
        [ActionField("Id:", 0, 50)]
        public string id;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public DeleteHeroActionData() : base()
        {
        }
    }
}
