/*
 * Runs one weekly PvE battle for today's faction on top of the shared battle mediator flow. The
 * constructor finds the day mission for the faction, takes its next encounter episode and requests
 * a battle. The reply either opens the weekly preview window or goes straight to the prepare
 * screen. isPreliminaryEnded can stop the flow with a message at several points. After the battle
 * the server result is stored in _battleResult, and the end dialog can start a fresh mediator for
 * a repeat.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Battle;
using Game.Mission;
using Game.MapObjects.Data;
using Game.Quest;
using GameGUI;
using GameGUI.Windows;
using Game.Stat;
using Game.Auxiliary;
using Data.Server.Battle;
using Server.Auxiliary;

public class GUIWeeklyMediator : GUIBaseBattleMediator
{
    #region fields & properties

    private const string LogTag = "GUIWeeklyMediator";

    private readonly IMissionHelper _missionHelper;
    private readonly LevelObjectWrapper _episode;
    private readonly MapObjectWeekly _mapObjectWeekly;
    private readonly MissionWrapper _dayMission;

    private string _mainWeeklyMissionId
    {
        get
        {
            return _mapObjectWeekly.id;
        }
    }

    #endregion

    public GUIWeeklyMediator(
        IMissionHelper missionHelper,
        ILog log,
        IGameModel gameModel,
        IGUIManager guiManager,
        IGOHeroFactory heroFactory,
        MapObjectWeekly mapObjectWeekly,
        BattleFlowParameters battleParameters)
        : base(log, gameModel, guiManager, heroFactory)
    {
        _missionHelper = missionHelper;
        _mapObjectWeekly = mapObjectWeekly;

        // A finished weekly only shows the WeeklyPresenter with no enemy list and returns, so no
        // mission, episode or battle is set up.
        if (_mapObjectWeekly.state == MapObjectWeekly.State.Finished)
        {
            var win = Core.IoCHelper.instantiate<WeeklyPresenter>();
            win.init(_mapObjectWeekly, null);
            return;
        }

        var currentDayFactionType = WeeklyQuestHelper.getCurrentWeeklyFaction();
        // No faction for today means the weekly is locked, so the mediator logs and stops without
        // a request.
        if (!currentDayFactionType.HasValue)
        {
            _log.LogError(LogTag, "tried to start locked weekly WTF!");
            return;
        }
        
        string currentDayFaction = currentDayFactionType.Value.ToString();
        // Picks the mission whose id passes WeeklyQuestHelper.isWeeklyDay and contains the faction
        // enum's name as text.
        _dayMission = _missionHelper.getMission(id => 
            WeeklyQuestHelper.isWeeklyDay(id) && id.Contains(currentDayFaction));
        _episode = _dayMission.getNextEncounterEpisode();
        _log.LogFormat(LogTag, "dayMission: {0} episode: {1} episodeTemplate: {2}",
            _dayMission.missionTemplate.id, _episode.levelObject, _episode.levelObjectTemplate);

        _parameters = battleParameters;

        // Stops before any server request when isPreliminaryEnded reports too little time left.
        if (isPreliminaryEnded())
            return;
        battleStarted();
    }

    protected override BattleType battleType
    {
        get
        {
            return BattleType.Weekly;
        }
    }

    protected override string serverBattleType
    {
        get
        {
            return "pve";
        }
    }

    protected override string getArena()
    {
        return _dayMission.missionTemplate.battle_arena;
    }

    private void battleStarted()
    {
        // Sends the day mission and episode ids, and battleRequested runs with the reply.
        requestBattle(
            new SMBattlePreviewParams
            {
                mission = _dayMission.mission.id,
                episode = _episode.id
            },
            battleRequested);
    }

    void battleRequested(Dictionary<string, object> data)
    {
        var episodeWrapper = _dayMission.getNextEncounterEpisode();
        // With the preview on, the weekly window shows the heroes of the first enemy entry, and
        // its onNext checks the remaining time again before opening the prepare screen.
        if (_parameters.isPreviewWindowAvailable)
        {
            var weeklyWindow = Core.IoCHelper.instantiate<WeeklyPresenter>();
            weeklyWindow.onNext += () =>
            {
                if (isPreliminaryEnded())
                    return;
                showPrepareScreen();
            };
            weeklyWindow.init(_mapObjectWeekly, _enemies[0].heroes);
            // The |= only turns modal on, so a window that is already modal stays modal.
            _guiManager.currentWindow.isModal |= _parameters.isOpenDialogsModal;
        }
        else
            showPrepareScreen();
    }

    protected override void battlePrepared()
    {
        if (isPreliminaryEnded())
            return;
        
        // The team is copied before the start request and kept in the result as the pre-battle
        // state.
        _battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
        _battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared);
    }

    protected override void onBattleEnd()
    {
        // Rewards and recompense are stored before resultDataReceived is set and
        // onBattleEndReceived is raised, so listeners see filled data.
        _battleServer.sendFinishBattle(_battleResult, result =>
        {
            _battleResult.rewards = result.recompense;
            _battleResult.resultRecompense = result;
            _battleResult.resultDataReceived = true;
            if (onBattleEndReceived != null)
                onBattleEndReceived();
        });
    }

    protected override void showBattleEndDialogInner()
    {
        base.showBattleEndDialogInner();
        var controller = Core.IoCHelper.instantiate<BattleEndPresenter>();
        controller.show(_parameters, _battleResult, getBattleEndMode(_battleResult), _battleResult.resultRecompense);
        controller.onClose += dialogClosed;
        // The dialogClosed handler is removed before close so it does not run for this close. A
        // new mediator is then built for the same weekly with the preview off, so its
        // battleRequested goes straight to the prepare screen.
        controller.onRepeat += () =>
        {
            controller.onClose -= dialogClosed;
            controller.close();
            _parameters.isPreviewWindowAvailable = false;
            Core.IoCUtility.instantiateWithDependencies<GUIWeeklyMediator>(TheGame.ioc, _mapObjectWeekly, _parameters);
        };
    }

    protected override RecompenseHelper getBattlePrice()
    {
        return new RecompenseHelper();
    }

    /// <summary>
    /// A win gives Claim only when there are rewards, otherwise Continue. A loss gives Retry if
    /// replay is allowed, otherwise Continue; for example, a loss with isReplayButtonAvailable
    /// false gives Continue.
    /// </summary>
    private BattleEndMode getBattleEndMode(BattleResult battleResult)
    {
        if (battleResult.isWin)
        {
            if (RecompenseHelperInfo.getInfo(battleResult.rewards).isEmpty)
                return BattleEndMode.Continue;
            return BattleEndMode.Claim;
        }
        if (_parameters.isReplayButtonAvailable)
            return BattleEndMode.Retry;
        return BattleEndMode.Continue;
    }

    /// <summary>
    /// At 900 or below it shows the maintenance message and returns true, so callers abort. It is
    /// called in the constructor, after the preview and in battlePrepared, because time passes
    /// between them.
    /// </summary>
    private bool isPreliminaryEnded()
    {
        var period = QuestHelper.questMissionRemainTime(
            _dayMission.missionTemplate,
            _gameModel.player.quests.current);
        var flag = period <= 900;
        if (flag)
        {
            MessageBoxWindow.showMessage("dialog/message/description/pvp_site_maintenance");
        }
        return flag;
    }

    /// <summary>
    /// Each value is a lambda read when stats are gathered, so it reflects the current mission and
    /// episode fields.
    /// </summary>
    protected override void initStatData()
    {
        base.initStatData();
        _statDataAggregator.registerFieldValue(
            StatFieldsName.FieldGroups.BattlePvE,
            "battle_reason",
            EventFieldType.td,
            () => "pve");
        _statDataAggregator.registerFieldValue(
            StatFieldsName.FieldGroups.BattlePvE,
            "mission_id",
            EventFieldType.td16,
            () => _dayMission.mission.id);
        _statDataAggregator.registerFieldValue(
            StatFieldsName.FieldGroups.BattlePvE,
            "episode_id",
            EventFieldType.td16,
            () => _episode.id);
        _statDataAggregator.registerFieldValue(
            StatFieldsName.FieldGroups.BattlePvE,
            "VIP_type",
            EventFieldType.pd16,
            () => _episode.levelObjectTemplate.vip_multiplier_type);
        _statDataAggregator.registerFieldValue(
            StatFieldsName.FieldGroups.BattleHeroStamina,
            "mission_id",
            EventFieldType.td16,
            () => _dayMission.mission.id);
        _statDataAggregator.registerFieldValue(
            StatFieldsName.FieldGroups.BattleHeroStamina,
            "episode_id",
            EventFieldType.td16,
            () => _episode.id);
    }
}
