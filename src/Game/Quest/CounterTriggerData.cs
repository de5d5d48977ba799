/*
 * Client data for CounterTrigger: a counter name, kept as a string despite the enum attribute, and
 * the integer value the counter must equal.
 */
using GraphEditor;

namespace Game.Quest
{
    [ActionData("counter_trigger", "Other/Counter Trigger", "")]
    public class CounterTriggerData : BaseActionData
    {
        [ActionField("Counter name:", 0, 75)]
        [ActionFieldEnumAttribute(typeof(CountersHelper.CounterType))]
        public string counterName;
        [ActionField("Counter value:", 1, 75)]
        public int counterValue;

        public override QuestActionType actionType { get { return QuestActionType.client; } }

        public CounterTriggerData() : base()
        {
        }
    }
}
