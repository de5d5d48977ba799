/*
 * Server data for adding a hero: id, name and level, stored as a three-item list; the int level is
 * assigned unconverted, so the file value must already be an int.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("hero_add", "Server/Add Hero", "Add hero. Choose Name, lvl, grade and id")]
    public class AddHeroActionData : BaseActionData
    {
        [ActionField("Id:", 0, 50)]
        public string id;

        [ActionField("Hero Name:", 1, 75)]
        public string heroName;

        [ActionField("Hero Level:", 2, 75)]
        public int heroLvl;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public AddHeroActionData() : base()
        {
        }
    }
}
