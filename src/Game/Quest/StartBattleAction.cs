/*
 * Starts a battle or an encounter from a mission template and ends right away, as a quest action.
 * Execute maps the editor flags and two global game flags into BattleFlowParameters, then looks
 * the mission id up in the mission library. Missions of type "encounter" open through a
 * GUIEncounterMediator created by the IoC container. Any other type goes through a
 * GUIBattleMediator set up as a tutorial battle with the battle id. An unknown mission id opens
 * nothing but still ends the action.
 */
using Core;
using Game.Battle;
using Data.GameObjects;
using Game.Mission;

namespace Game.Quest
{
    [ActionData("start_battle", "Battle/Start Battle")]
    public class StartBattleActionData : BaseActionData
    {
        [ActionField("Mission ID:")]
        public string missionId;

        [ActionField("Battle ID:", 1)]
        public string battleId;

        /// <summary>
        /// Drives the enemy heroes in the preview.
        /// </summary>
        [ActionField("Show Preview:", 2)]
        public bool showPreview = true;

        [ActionField("Show Present:", 3)]
        public bool showPresentSequence = true;

        [ActionField("Show End:", 4)]
        public bool showEndSequence = true;

        [ActionField("Return On Prev. Screen:", 5)]
        public bool returnOnPrevScreen = true;

        [ActionField("Show Player Prepare:", 6)]
        public bool showPlayerPrepare = true;

        /// <summary>
        /// Kept as an enum and passed on to the flow parameters as its name string.
        /// </summary>
        [ActionField("Battle Arena:", 7)]
        public BattleArena battleArena;

        [ActionField("Is Modal Windows:", 8)]
        public bool isModal = true;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("start_battle")]
    public class StartBattleAction : BaseAction
    {
        private readonly IGameModel _gameModel;
        private readonly ISimpleLibrary<GOMissionTemplate> _missionLibrary;

        public StartBattleAction(ILog log, IGameModel gameModel, ISimpleLibrary<GOMissionTemplate> missionLibrary) : base(log)
        {
            _gameModel = gameModel;
            _missionLibrary = missionLibrary;
        }

        override public void Execute(object actionData)
        {
            base.Execute(actionData);

            StartBattleActionData data = actionData as StartBattleActionData;

            BattleFlowParameters flowParameters = new BattleFlowParameters();
            // Passive abilities and rage follow global flags in the game model, not the action
            // data.
            flowParameters.isPassiveAbilitiesAvailable = _gameModel.getGlobalFlag(GlobalFlags.passive_abilities);
            flowParameters.isRageEnabled = _gameModel.getGlobalFlag(GlobalFlags.rage);
            flowParameters.isEnemyHeroesInPreviewAvailable = data.showPreview;
            // The preview window is always turned off here; showPreview only controls whether
            // enemy heroes are shown in the preview.
            flowParameters.isPreviewWindowAvailable = false;
            flowParameters.isPrepareWindowAvailable = data.showPlayerPrepare;
            flowParameters.isShowStartSequence = data.showPresentSequence;
            flowParameters.isShowEndSequence = data.showEndSequence;
            flowParameters.isReturnOnPreviousScreen = data.returnOnPrevScreen;
            flowParameters.isOpenDialogsModal = data.isModal;
            flowParameters.battleArena = data.battleArena.ToString();

            GOMissionTemplate mission = _missionLibrary.itemById(data.missionId);
            if (mission != null)
            {
                if (mission.type == "encounter")
                {
                    // The constructor arguments here are just the mission id and the parameters;
                    // battleId is not used for encounters.
                    IoCUtility.instantiateWithDependencies<GUIEncounterMediator>(TheGame.ioc, new object[] { data.missionId, flowParameters });
                }
                else
                {
                    GUIBattleMediator battleMediator = IoCHelper.instantiate<GUIBattleMediator>();
                    // Every non-encounter mission started here uses BattleType.Tutorial.
                    battleMediator.initBattle(Battle.BattleType.Tutorial, data.missionId, data.battleId, flowParameters);
                }
            }
            // Ends whether or not the lookup succeeded, so a bad id does not stall the quest.
            actionEnd();
        }
    }
}
