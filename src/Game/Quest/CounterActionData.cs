/*
 * Server data naming a counter and a command, inc or remove; name stays a string despite the enum
 * attribute, so the converter passes it through as text.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("counter", "Server/Counter", "")]
    public class CounterActionData : BaseActionData
    {
        [ActionField("Command:", 0, 75)]
        public Command command;
        [ActionField("Name:", 1, 75)]
        [ActionFieldEnumAttribute(typeof(CountersHelper.CounterType))]
        public string name;
        /// <summary>
        /// Diff is written only when command is inc; being the last field, leaving it out keeps
        /// command and name in their positions.
        /// </summary>
        [ActionField("Diff:", 2, 75)]
        [ActionFieldDependency("command", Command.inc)]
        public int value = 1;

        public override QuestActionType actionType { get { return QuestActionType.server; } }

        public CounterActionData() : base() { }

        public enum Command
        {
            inc,
            remove
        }
    }
}
