using System;
using UnityEngine;

namespace Game.Quest
{
    /// <summary>
    /// A client step of a quest node. Execute starts it; actionEnd reports it done through
    /// onActionEnd. A step whose data is not auto-ended keeps running, and may end again, until
    /// hardShutdown.
    /// </summary>
    public abstract class BaseAction
    {
        protected readonly ILog _log;
        protected object _actionData;
        private bool _shutdown;

        /// <summary>
        /// Raised on each end with the condition's result, or null for other steps.
        /// </summary>
        public event Action<BaseAction, bool?> onActionEnd;
        public event Action<string> onSendStat;
        public event Action<string> onNodeComplete;

        protected BaseAction(ILog log)
        {
            _log = log;
        }

        protected string LogTag
        {
            get { return "QuestAction"; }
        }

        protected string SubTag
        {
            get { return GetType().Name; }
        }

        public virtual void Execute(object actionData)
        {
            _actionData = actionData;
            actionStart();
        }

        protected virtual void actionStart()
        {
            _log.Log(LogTag, SubTag, "start");
        }

        protected virtual void actionEnd()
        {
            endAction(null);
        }

        /// <summary>
        /// Ends the step once more unless it is shut down; an auto-ended step shuts down first, so
        /// it hears nothing while the next step runs.
        /// </summary>
        protected void endAction(bool? result)
        {
            if (_shutdown)
            {
                return;
            }
            _log.Log(LogTag, SubTag, "end");
            var data = _actionData as BaseActionData;
            if (data == null || data.isActionAutoEnd)
            {
                hardShutdown();
            }
            if (onActionEnd != null)
            {
                onActionEnd(this, result);
            }
        }

        /// <summary>
        /// Where subclasses drop their listeners and widgets; runs once, from hardShutdown.
        /// </summary>
        protected virtual void shutdownActions()
        {
        }

        public void hardShutdown()
        {
            if (_shutdown)
            {
                return;
            }
            _shutdown = true;
            shutdownActions();
        }

        /// <summary>
        /// The object at the scene path; when there is none the step logs it and ends.
        /// </summary>
        protected object getTargetOrFinish(string path)
        {
            GameObject target = Platform.SceneUtils.objectByFuzzyPath(path, null, true);
            if (target == null)
            {
                _log.LogError(LogTag, SubTag, string.Format("target '{0}' not found", path));
                actionEnd();
            }
            return target;
        }
    }

    /// <summary>
    /// A step with its data typed.
    /// </summary>
    public abstract class BaseAction<T> : BaseAction where T : BaseActionData
    {
        protected BaseAction(ILog log) : base(log)
        {
        }

        protected T data
        {
            get { return _actionData as T; }
        }
    }
}
