/*
 * Server data adding experience to a hero by id; the id and the int amount are stored as a
 * two-item list, both passed through unconverted.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("hero_exp", "Server/Add Hero Exp", "Add N exp to hero XXX")]
    public class AddHeroExpActionData : BaseActionData
    {
        [ActionField("Id:", 0, 50)]
        public string id;

        [ActionField("Expirience Count:", 1, 75)]
        public int exp;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public AddHeroExpActionData() : base()
        {
        }
    }
}
