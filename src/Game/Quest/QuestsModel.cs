/*
 * Joins quest templates from the quest library with the player's per-quest records and sends
 * reward claims to the server. It raises onQuestsChanged whenever the state under the quests path
 * changes. Tracking starts in the constructor and ends in Dispose, so the model must be disposed
 * to stop receiving updates.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Data.Server.Quest;
using Game.Auxiliary;
using Server;

namespace Game.Quest
{
    /// <summary>
    /// The player's quests from the user state under "quests".
    /// </summary>
    public class QuestsModel : ServerModel, IQuestsModel
    {
        private const string QuestsPath = "quests";

        private readonly IPlayerState _playerState;
        private readonly IQuestLibrary _questLibrary;

        public event Action onQuestsChanged;

        public QuestsModel(ILog log, IServer server, IPlayerState playerState, IQuestLibrary questLibrary) : base(log, server)
        {
            _playerState = playerState;
            _questLibrary = questLibrary;
            stateChangeTrack(QuestsPath, onQuestsUpdated);
        }

        public override void Dispose()
        {
            stateChangeTrackCancel(QuestsPath, onQuestsUpdated);
            base.Dispose();
        }

        /// <summary>
        /// Only the claim's own answer event reaches onDone, with the rewards in its user state.
        /// </summary>
        public void onClaim(string questId, Action<RecompenseHelper> onDone, Action<string> onError)
        {
            _server.sendMessage(new SMQuestClaimRewards(questId), (command, user) =>
            {
                // Either callback may be null; both lambdas check before calling.
                if (onDone != null)
                {
                    // The rewards are extracted from the user data in the answer.
                    onDone(user.rewardFromUser());
                }
            }, error =>
            {
                if (onError != null)
                {
                    onError(error);
                }
            }, true);
        }

        public QuestWrapper wrapQuest(string questId)
        {
            var template = _questLibrary.getQuest(questId);
            if (template == null)
            {
                return null;
            }
            GOPlayerQuest data;
            // A quest that has a template but no player record still gets a wrapper, with data
            // left null rather than the whole result being null.
            _playerState.state.quests.current.TryGetValue(questId, out data);
            return new QuestWrapper { template = template, data = data };
        }

        private void onQuestsUpdated(string command, Dictionary<string, object> update)
        {
            // The update's contents are ignored, so listeners must read again whatever they need.
            if (onQuestsChanged != null)
            {
                onQuestsChanged();
            }
        }
    }
}
