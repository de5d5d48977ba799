/*
 * Cancels active missions once an encounter mission has a battle whose l value is above zero, as a
 * quest action. Execute checks the player's active missions right away. If none qualifies, it
 * subscribes to "encounter_changed" and waits. Each event whose key contains the encounter
 * template calls actionEnd, which runs the check again. Only when a qualifying key is found does
 * it cancel each active mission whose key contains the mission template and whose episodes lack
 * that key, then unsubscribe and finish through the base actionEnd.
 */
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Game.Mission;

namespace Game.Quest
{
    [ActionData("cancel_encounters", "Missions/Cancel Encounters")]
    public class CancelEncountersActionData : BaseActionData
    {
        [ActionField("Mission name template:")]
        public string missionNameTemplate;

        [ActionField("Encounter name template:", 1)]
        public string encounterNameTemplate;

        [ActionField("Battle name template:", 2)]
        public string battleNameTemplate;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("cancel_encounters")]
    public class CancelEncountersAction : BaseAction
    {
        private IGameModel _gameModel;
        private Core.IEventDispatcher _eventDispatcher;

        public CancelEncountersAction(ILog log, IGameModel gameModel, Core.IEventDispatcher eventDispatcher) : base (log)
        {
            _gameModel = gameModel;
            _eventDispatcher = eventDispatcher;
        }

        override public void Execute(object actionData)
        {
            base.Execute(actionData);

            CancelEncountersActionData _data = _actionData as CancelEncountersActionData;
            string missionKey = getMissionWithCompleteBattle(_data);
            // An empty key means no qualifying battle yet, so the action waits for encounter
            // changes; otherwise it goes straight to the cancel step.
            if (string.IsNullOrEmpty(missionKey)) _eventDispatcher.addEventListener("encounter_changed", episodesChanged);
            else actionEnd();
        }

        private void episodesChanged(object mission)
        {
            CancelEncountersActionData _data = _actionData as CancelEncountersActionData;
            string missionKey = mission as string;
            // The event payload must be a non-null mission key string; a matching key triggers a
            // recheck, not an unconditional end.
            if (missionKey.Contains(_data.encounterNameTemplate)) actionEnd();
        }

        /// <summary>
        /// Does work only when a qualifying mission exists; if the recheck finds none, the action
        /// stays open and the listener stays attached.
        /// </summary>
        override protected void actionEnd()
        {
            CancelEncountersActionData _data = _actionData as CancelEncountersActionData;
            string missionKey = getMissionWithCompleteBattle(_data);
            if (!string.IsNullOrEmpty(missionKey))
            {
                foreach (KeyValuePair<string, GOMission> mission in _gameModel.player.missions.active)
                {
                    // Example: mission template "ch1" and found key "ch1_enc". Mission "ch1_main"
                    // is cancelled unless its episodes dictionary contains the key "ch1_enc".
                    if (mission.Key.Contains(_data.missionNameTemplate) && !mission.Value.episodes.ContainsKey(missionKey))
                    {
                        IMissionModel missionModel = _gameModel.getMissionModel(mission.Key);
                        missionModel.missionCancel();
                    }
                }
                _eventDispatcher.removeEventListener("encounter_changed", episodesChanged);
                base.actionEnd();
            }
        }

        /// <summary>
        /// Returns the key of the first active mission whose key contains the encounter template
        /// and whose encounter entry for the battle template has l above zero, or an empty string
        /// if there is none. The battle template key must exist in each matching mission's
        /// encounter dictionary.
        /// </summary>
        private string getMissionWithCompleteBattle(CancelEncountersActionData data)
        {
            string missionWithCompleteBattle = string.Empty;
            foreach (KeyValuePair<string, GOMission> mission in _gameModel.player.missions.active)
            {
                if (mission.Key.Contains(data.encounterNameTemplate) && mission.Value.encounter[data.battleNameTemplate].l > 0)
                {
                    missionWithCompleteBattle = mission.Key;
                    break;
                }
            }
            return missionWithCompleteBattle;
        }
    }
}
