/*
 * Server data that sets or removes a storage key, stored as a list of command, key and, for set
 * only, value.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("storage", "Server/Storage Change", "")]
    public class StorageChangeActionData : BaseActionData
    {
        [ActionField("Command:", 0, 75)]
        public Command command;
        [ActionField("Key:", 1, 75)]
        public StorageKeys key;
        /// <summary>
        /// Written only for the set command; as the last field, leaving it out for remove keeps
        /// command and key in place.
        /// </summary>
        [ActionField("Value:", 2, 75)]
        [ActionFieldDependency("command", Command.set)]
        public string value;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public StorageChangeActionData() : base() { }

        public enum Command
        {
            set,
            remove
        }
    }
}
