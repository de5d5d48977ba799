using System;
using Data.GameObjects;
using Game.Auxiliary;

namespace Game.Quest
{
    /// <summary>
    /// A quest template with the player's state of it; data is null while the quest is not current.
    /// </summary>
    public class QuestWrapper
    {
        public QuestTemplate template;
        public GOPlayerQuest data;

        public QuestType type
        {
            get { return template.type; }
        }

        public bool isFinished
        {
            get { return data != null && data.status == QuestStatus.finished; }
        }
    }

    /// <summary>
    /// The player's quests: tells when they change and claims their rewards.
    /// </summary>
    public interface IQuestsModel
    {
        event Action onQuestsChanged;

        /// <summary>
        /// Claims the rewards of a finished quest; onDone gets the rewards received.
        /// </summary>
        void onClaim(string questId, Action<RecompenseHelper> onDone, Action<string> onError);

        /// <summary>
        /// Null when the quest is not in the library.
        /// </summary>
        QuestWrapper wrapQuest(string questId);
    }
}
