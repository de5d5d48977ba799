/*
 * Trigger on "new_shot_played" that passes an event on to the base handling only when the payload
 * is a non-empty string contained in the configured shot name.
 */
using System;
using Core;

namespace Game.Quest
{
    [ActionData("shot_played", "Battle/Shot Played")]
    public class ShotPlayedTriggerData : BaseActionData
    {
        [ActionField("Shot Name:")]
        public string shotName;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("shot_played")]
    public class ShotPlayedTrigger : BaseTrigger
    {
        public ShotPlayedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {}

        override protected string triggerName
        {
            get
            {
                return "new_shot_played";
            }
        }

        override protected void eventExecuted(object obj)
        {
            ShotPlayedTriggerData data = (_actionData as ShotPlayedTriggerData);
            // The configured shotName must contain the payload, not the other way round. For
            // example, shotName "intro_shot" accepts "intro" and "shot" but not "intro_shot_2".
            // Null and non-string payloads are skipped.
            if (!String.IsNullOrEmpty(obj as string) && data.shotName.Contains(obj as string))
            {
                base.eventExecuted(obj);
            }
        }
    }
}
