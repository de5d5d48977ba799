/*
 * Runs the client-side actions of quest nodes. When the game model asks for a node's init or exit
 * phase, it takes that phase's client action list and runs the actions in order, creating each one
 * through the factory. Condition actions branch by jumping to their true or false index. Every
 * running action is tracked with its quest and node. This lets it be hard-shut down when its node
 * completes, when its quest completes through "quest_complete", or on shutdown. init sets the
 * factory and subscriptions, and shutdown removes them.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Core;
using Game.Stat;
using Server;

namespace Game.Quest
{
    public class QuestController : IQuestController
    {
        /// <summary>
        /// Records a started phase by quest, node and phase state, so executeNode does not start
        /// the same phase twice.
        /// </summary>
        private class QuestNodeMeta
        {
            public string questId;
            public string nodeId;
            public string stateId;
        }

        /// <summary>
        /// Links a live action to its action id and its owning quest and node, so it can be shut
        /// down when either one finishes.
        /// </summary>
        private class QuestActionMeta
        {
            public string actionId;
            public string questId;
            public string nodeId;
            public BaseAction action;
        }

        public const string InitPhaseState = "init";
        public const string ExitPhaseState = "exit";
        private const string LogTag = "QuestController";
        /// <summary>
        /// Quest ids that contain this substring are skipped while the skip_tutor global flag is
        /// set.
        /// </summary>
        private const string TutorialQuestName = "quest_tutorial";

        private ILog _log;
        private IGameModel _gameModel;
        private IQuestLibrary _questLibrary;
        private IGameEffects _gameEffects;
        private IScheduler _scheduler;
        private IEventDispatcher _dispatcher;
        private IStat _stat;

        private QuestActionsFactory _actionsFactory;
        /// <summary>
        /// Running actions. An action id appears at most once, because executeAction shuts down
        /// older entries with the same id before adding.
        /// </summary>
        private List<QuestActionMeta> _actions = new List<QuestActionMeta>();
        /// <summary>
        /// Phases that were started and not yet completed.
        /// </summary>
        private List<QuestNodeMeta> _nodes = new List<QuestNodeMeta>();

        /// <summary>
        /// Raised with the quest id and node id after the model is told the node is complete and
        /// the node's actions are shut down.
        /// </summary>
        public event Action<string, string> onNodeComplete;
        
        public QuestController(ILog log, IQuestLibrary questLibrary, IGameModel gameModel, IGameEffects gameEffects,
                    IScheduler scheduler, IEventDispatcher dispatcher, IStat stat)
        {
            _log = log;
            _questLibrary = questLibrary;
            _gameModel = gameModel;
            _gameEffects = gameEffects;
            _scheduler = scheduler;
            _dispatcher = dispatcher;
            _stat = stat;
        }

        /// <summary>
        /// Sets the factory that executeAction uses to create every action, so this must run before
        /// any node executes.
        /// </summary>
        public void init(QuestActionsFactory actionsFactory)
        {
            _actionsFactory = actionsFactory;

            _gameModel.onExecuteQuest += executeNode;
            _dispatcher.addEventListener("quest_complete", questCompleted);
        }

        public void shutdown()
        {
            _gameModel.onExecuteQuest -= executeNode;

            // Iterates backwards so that RemoveAt does not shift entries not yet visited.
            for (int i = _actions.Count - 1; i >= 0 ; --i)
            {
                _actions[i].action.hardShutdown();
                _actions.RemoveAt(i);
            }

            ShowTalkAction.staticReset();
            _nodes.Clear();
            _dispatcher.removeEventListener("quest_complete", questCompleted);
        }

        public void executeNode(string questId, string nodeId, string phaseState)
        {
			// A substring check, so every quest id that contains the tutorial name is skipped.
			if ( _gameModel.getGlobalFlag(GlobalFlags.skip_tutor) && questId.Contains(TutorialQuestName) )
			{
				_log.LogFormat(LogTag, "Tutorial quest {0} skipped!", questId);
				return;
			}
			
            if (!_questLibrary.containQuest(questId))
            {
                _log.LogErrorFormat(LogTag, "Quest {0} not found!", questId);
                return;
            }
            QuestTemplate quest = _questLibrary.getQuest(questId);
            if (!quest.nodes.ContainsKey(nodeId))
            {
                _log.LogErrorFormat(LogTag, "Phase {0} not found!", nodeId);
                return;
            }
            GOQuestPhase phase = quest.nodes[nodeId];

            // Defaults to empty, so a phase state other than init or exit, or one with no client
            // actions, completes the node at once below.
            List<GOQuestActionData> actions = new List<GOQuestActionData>();
            if (phaseState == InitPhaseState && phase.init != null && phase.init.Count > 0
                && phase.init.ContainsKey(QuestActionType.client.ToString()))
            {
                actions = phase.init[QuestActionType.client.ToString()];
            }
            else if (phaseState == ExitPhaseState && phase.exit != null && phase.exit.Count > 0
                && phase.exit.ContainsKey(QuestActionType.client.ToString()))
            {
                actions = phase.exit[QuestActionType.client.ToString()];
            }

            // A phase already recorded for this quest, node and state is not restarted until
            // nodeComplete removes its record.
            int phaseIndex = _nodes.FindIndex(nodeMeta => nodeMeta.questId == questId && nodeMeta.nodeId == nodeId && nodeMeta.stateId == phaseState);
            if (phaseIndex >= 0)
            {
                _log.LogFormat(LogTag, "Quest {0}, phase {1}, state {2} already executed!", questId, nodeId, phaseState);
                return;
            }

            _log.LogFormat(LogTag, "Start quest {0}, phase {1}, state {2}", questId, nodeId, phaseState);
            if (actions.Count > 0)
            {
				// A null actionNum starts at index 0, and a null stop index runs the list to the
				// end.
				executeNextAction(actions, null, questId, nodeId, null);
                _nodes.Add(new QuestNodeMeta() { questId = questId, nodeId = nodeId, stateId = phaseState });
            }
            else
            {
                _log.LogFormat(LogTag, "Actions list is empty. Quest {0} node {1} complete.", questId, nodeId);
                // An empty list completes the node at once, and the node is never recorded in
                // _nodes.
                nodeComplete(questId, nodeId);
            }
        }

        /// <summary>
        /// Hard-shuts down and forgets every tracked action and node of the quest. It does not tell
        /// the model and does not raise onNodeComplete.
        /// </summary>
        public void completeAllQuestNodes(string questId)
        {
            for (int i = _actions.Count - 1; i >= 0; i--)
            {
                if (_actions[i].questId == questId)
                {
                    _actions[i].action.hardShutdown();
                    _actions.RemoveAt(i);
                }
            }

            for (int i = _nodes.Count - 1; i >= 0; i--)
            {
                if (_nodes[i].questId == questId)
                {
                    _nodes.RemoveAt(i);
                }
            }
        } 

        #region private

		/// <summary>
		/// Advances to actionNum + 1, or to 0 when actionNum is null. For example, after action 2
		/// finishes, action 3 runs.
		/// </summary>
		private void executeNextAction(List<GOQuestActionData> actions, int? actionNum, string questId, string nodeId, int? lastActionId)
        {
			executeAction(actions, actionNum != null ? actionNum.Value + 1 : 0, questId, nodeId, lastActionId);
        }

		private void executeAction(List<GOQuestActionData> actions, int actionNum, string questId, string nodeId, int? lastActionId)
		{
			// lastActionId is a stop index. For example, a condition with trueCondition 3 and
			// falseCondition 6 that returns true runs 3, 4 and 5, then completes the node on
			// reaching 6.
			if( actionNum >= actions.Count || (lastActionId != null && lastActionId.Value == actionNum) )
			{
				nodeComplete(questId, nodeId);
				return;
			}

			GOQuestActionData actionData = actions[actionNum];

			BaseAction action = _actionsFactory.create(actionData.actionDataName);
			// The captured index, data and stop index decide what runs after this action ends.
			// Only condition data reads the result, picking its true or false branch.
			action.onActionEnd += (currentAction, result) =>
            {
                BaseConditionData conditionData = actionData.actionData as BaseConditionData;
                if(conditionData == null)
					executeNextAction(actions, actionNum, questId, nodeId, lastActionId);
                else
					executeAction(actions, result.Value ? conditionData.trueCondition : conditionData.falseCondition, questId, nodeId, result.Value ? conditionData.falseCondition : lastActionId);
            };
            // Reports each action event as a quest stat tagged with this quest and node.
            action.onSendStat += (actionId) => { sendQuestAction(questId, nodeId, actionId); };
            // An action may complete a node by name, and that node always belongs to the same
            // quest.
            action.onNodeComplete += (nodeName) => { nodeComplete(questId, nodeName); };

            QuestActionMeta meta = new QuestActionMeta() { actionId = actionData.actionId, questId = questId, nodeId = nodeId, action = action };

            // A running action with the same id is hard-shut down and dropped, so re-running a
            // node restarts its actions instead of duplicating them.
            var oldActionsMeta = _actions.FindAll(meta_ => meta_.actionId == actionData.actionId);
            for(int i = oldActionsMeta.Count - 1; i >= 0; i--)
            {
                oldActionsMeta[i].action.hardShutdown();
                _actions.Remove(oldActionsMeta[i]);
            }

            // Tracked before Execute, so an action that completes its node during Execute is
            // already listed and gets shut down.
            _actions.Add(meta);
			action.Execute(actionData.actionData);
        }

        /// <summary>
        /// Tells the model the node is done, passing the phase's blockInput. It then drops the
        /// node's phase record and shuts down the node's remaining actions before raising
        /// onNodeComplete.
        /// </summary>
        private void nodeComplete(string questId, string nodeId)
        {
            _log.LogFormat(LogTag, "Quest node complete. (Quest: {0}, node: {1})", questId, nodeId);
            QuestTemplate quest = _questLibrary.getQuest(questId);
            GOQuestPhase phase = quest.nodes[nodeId];
            _gameModel.questNodeComplete(questId, nodeId, phase.blockInput);

            // Matches any phase state and removes only the first matching record.
            int removeNodeIndex = _nodes.FindIndex(nodeMeta => nodeMeta.questId == questId && nodeMeta.nodeId == nodeId);
            if (removeNodeIndex >= 0)
            {
                _nodes.RemoveAt(removeNodeIndex);
            }

            //shutdown actions
            var actions = _actions.FindAll( actionQuest => actionQuest.questId == questId && actionQuest.nodeId == nodeId );
            if(actions.Count > 0)
            {
                _log.LogFormat(LogTag, "shutting down '{0}' actions due to parent node completion", actions.Count);
                foreach(var action in actions)
                {
                    action.action.hardShutdown();
                    _actions.Remove(action);
                }
            }

            if (onNodeComplete != null)
            {
                onNodeComplete(questId, nodeId);
            }
        }

        /// <summary>
        /// Ignores null, non-string and empty payloads.
        /// </summary>
        private void questCompleted(object data)
        {
            var questId = data as string;
            if (String.IsNullOrEmpty(questId))
            {
                return;
            }

            completeAllQuestNodes(questId);
        }

        /// <summary>
        /// Builds a global_quest_changes stat with status "action_event" and the quest type, quest
        /// id, node id and action id.
        /// </summary>
        private void sendQuestAction(string questId, string nodeId, string actionId)
        {
            StatEvent statEvent = new StatEvent(StatEventType.global_quest_changes, new List<EventField>());
            statEvent.customFields.Add(new EventField("quest_type", EventFieldType.gd, _questLibrary.getQuest(questId).getQuestType()));
            statEvent.customFields.Add(new EventField("quest_status", EventFieldType.gd, "action_event"));
            statEvent.customFields.Add(new EventField("quest_id", EventFieldType.gd32, questId));
            statEvent.customFields.Add(new EventField("node_id", EventFieldType.gd32, nodeId));
            statEvent.customFields.Add(new EventField("quest_action_id", EventFieldType.gd32, actionId));

            _stat.sendEvent(statEvent, new StatFieldsName.FieldGroups[1]);
        }

        #endregion
    }
}
