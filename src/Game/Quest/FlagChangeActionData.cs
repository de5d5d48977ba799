/*
 * Server data setting a global flag: id stays a string despite the GlobalFlags enum attribute, and
 * activate is written as 1 or 0.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("flag", "Server/Flag Change", "Change global flag")]
    public class FlagChangeActionData : BaseActionData
    {
        [ActionField("Id:", 0, 50)]
        [ActionFieldEnumAttribute(typeof(GlobalFlags))]
        public string id;

        [ActionField("Flag Value:", 1, 75)]
        public bool activate;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public FlagChangeActionData() : base()
        {
        }
    }
}
