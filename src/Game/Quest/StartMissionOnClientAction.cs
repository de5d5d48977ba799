/*
 * Defines a quest action with a mission name field, tagged start_mission_clent. Its Execute does
 * not call base.Execute; it calls actionEnd and then throws an exception saying the action is
 * deprecated.
 */
using Data;
using Data.Settings;

namespace Game.Quest
{
    [ActionData("start_mission_clent", "Start Mission On Client", "")]
    public class StartMissionOnClientActionData : BaseActionData
    {
        [ActionField("Mission name:")]
        public string missionName;

        public override QuestActionType actionType
        {
            get { return QuestActionType.client; }
        }
    }

    [ActionAttribute("start_mission_clent")]
    public class StartMissionOnClientAction : BaseAction
    {
        private IGameController _gameController;
        private IGameModel _gameModel;

        public StartMissionOnClientAction(ILog log, IGameController gameController, IGameModel gameModel) : base(log)
        {
            _gameController = gameController;
            _gameModel = gameModel;
        }

        public override void Execute(object actionData)
        {
            //DEPRECATED
            actionEnd();
            // The exception comes after actionEnd, so whatever actionEnd does has already happened
            // when the caller receives it.
            throw new System.Exception("action deprecated");
        }
    }
}
