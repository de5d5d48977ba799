/*
 * Quest condition that ends true when the quest name from its data is a key in the player's
 * current quest dictionary, and false otherwise.
 */
using Core;
using Data;
using GameGUI;

namespace Game.Quest
{
	[ActionAttribute("active_quest_condition")]
	public class ActiveQuestCondition : BaseCondition
    {
        private readonly IPlayerState _playerState;

        public ActiveQuestCondition(ILog log, IPlayerState playerState)
            : base(log)
        {
            _playerState = playerState;
        }

		public override void Execute(object actionData)
		{
            base.Execute(actionData);

            actionEnd(_playerState.state.quests.current.ContainsKey((actionData as ActiveQuestConditionData).questName));
		}
	}
}
