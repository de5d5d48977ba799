/*
 * Quest condition that scans every active mission's list of active episodes and passes as soon as
 * one episode equals the mission name from the data.
 */
using Core;
using Data;

namespace Game.Quest
{
	[ActionAttribute("last_story_condition")]
	public class LastStoryCondition : BaseCondition
    {
        private readonly IGameModel _gameModel;
        
        public LastStoryCondition(ILog log, IGameModel gameModel)
            : base(log)
        {
            _gameModel = gameModel;
        }
        
		public override void Execute(object actionData)
		{
            base.Execute(actionData);
            
			foreach (var mission in _gameModel.activeMissions)
            {
                for (int i = 0; i < mission.Value.active_episodes.Count; i++)
                {
                    // The first match ends the action with true and returns, so later missions are
                    // not scanned; no match, or no active missions, ends it with false.
                    if (mission.Value.active_episodes[i] == (actionData as LastStoryConditionData).missionName)
                    {
                        actionEnd(true);
                        return;
                    }
                }
            }

            actionEnd(false);
		}
	}
}
