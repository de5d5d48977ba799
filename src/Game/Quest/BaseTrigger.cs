using Core;

namespace Game.Quest
{
    /// <summary>
    /// A step that waits for dispatcher events: Execute listens for triggersName, and each event
    /// goes to eventExecuted, which by default ends the step. Listening stops at shutdown.
    /// </summary>
    public abstract class BaseTrigger : BaseAction
    {
        protected readonly IEventDispatcher _eventDispatcher;

        protected BaseTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log)
        {
            _eventDispatcher = eventDispatcher;
        }

        protected virtual string triggerName
        {
            get { return null; }
        }

        protected virtual string[] triggersName
        {
            get { return triggerName == null ? new string[0] : new[] { triggerName }; }
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            foreach (var name in triggersName)
            {
                _eventDispatcher.addEventListener(name, eventExecuted);
            }
        }

        protected virtual void eventExecuted(object obj)
        {
            actionEnd();
        }

        protected override void shutdownActions()
        {
            base.shutdownActions();
            foreach (var name in triggersName)
            {
                _eventDispatcher.removeEventListener(name, eventExecuted);
            }
        }
    }
}
