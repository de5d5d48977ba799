/*
 * Trigger that ends as soon as it is executed; it reads no data, and its null triggerName names no
 * event.
 */
namespace Game.Quest
{
    [Action("quest_active_mode_trigger")]
    public class QuestActiveModeTrigger : BaseTrigger
    {
        private IQuestController _questController;

        public QuestActiveModeTrigger(ILog log, Core.IEventDispatcher eventDispatcher, IQuestController questController) : base(log, eventDispatcher)
        {
            _questController = questController;
        }

        protected override string triggerName { get
            {
                return null;
            } }

        public override void Execute(object actionData)
        {
            // base.Execute is not called, so nothing is subscribed.
            actionEnd();
        }
    }
}
