/*
 * Ends when the player's counter named in CounterTriggerData equals the configured value, checking
 * once on start and again on each counter_changed event.
 */
namespace Game.Quest
{

    [Action("counter_trigger")]
    public class CounterTrigger : BaseTrigger
    {
        private IPlayerState _playerState;

        public CounterTrigger(ILog log, Core.IEventDispatcher eventDispatcher, IPlayerState playerState) : base(log, eventDispatcher)
        {
            _playerState = playerState;
        }

        protected override string triggerName 
        {
            get 
            {
                return "counter_changed";
            }
        }

        public override void Execute(object actionData)
        {
            CounterTriggerData data = actionData as CounterTriggerData;
            // A counter that already matches ends the action without calling base.Execute.
            if (checkCounter(data))
            {
                actionEnd();
            }
            else
            {
                base.Execute(actionData);
            }
        }

        protected override void eventExecuted(object obj)
        {
            CounterTriggerData data = _actionData as CounterTriggerData;
            if (checkCounter(data))
            {
                actionEnd();
            }
        }

        bool checkCounter(CounterTriggerData triggerData)
        {
            float counterValue = 0f;
            // Counters hold floats and are truncated before comparing, so 2.9 matches 2. A missing
            // counter never matches, and only exact equality counts.
            if (_playerState.state.counters.TryGetValue(triggerData.counterName, out counterValue))
            {
                return triggerData.counterValue == (int)counterValue;
            }
            return false;
        }
    }
}
