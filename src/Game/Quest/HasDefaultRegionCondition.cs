/*
 * Quest condition that reads the "currentMission" value through the game model's remoteLoad and
 * passes when that value is a non-empty string.
 */
using Core;
using Data;

namespace Game.Quest
{
	[ActionAttribute("has_default_region_condition")]
	public class HasDefaultRegionCondition : BaseCondition
    {
        private IGameModel _gameModel;

        public HasDefaultRegionCondition(ILog log, IGameModel gameModel)
            : base(log)
        {
            _gameModel = gameModel;
        }

		public override void Execute(object actionData)
		{
            base.Execute(actionData);

            bool isDefaultRegionSet = false;

            // A null or empty result leaves the flag false, so the condition ends false.
            string missionName = _gameModel.remoteLoad("currentMission");
            if (!string.IsNullOrEmpty(missionName))
            {
                isDefaultRegionSet = true;
            }

            actionEnd(isDefaultRegionSet);
		}
	}
}
