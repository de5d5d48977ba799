/*
 * Fires on hero_portrait_interact events whose payload equals the click type in
 * HeroPortraitInteractTriggerData.
 */
namespace Game.Quest
{

    [Action("portrait_interaction")]
    public class HeroPortraitInteractTrigger : BaseTrigger
    {
        public HeroPortraitInteractTrigger(ILog log, Core.IEventDispatcher eventDispatcher) : base(log, eventDispatcher){}

        protected override string triggerName
        {
            get { return "hero_portrait_interact"; }
        }

        protected override void eventExecuted(object obj)
        {
            // The payload is unboxed to ClickType, so it must be a boxed ClickType or the cast
            // throws.
            if ((GameGUI.ListView.ItemsListView.ClickType)obj == (_actionData as HeroPortraitInteractTriggerData).interactType)
            {
                base.eventExecuted(obj);
            }
        }
    }
}
