/*
 * Runs a PvE encounter battle for one mission. The constructor creates an encounter model and asks
 * it for the next episode. If there is one, it stores the episode and the progress before the
 * battle and requests a battle preview from the server; if not, it only shows the encounter
 * presenter. The preview response opens either the encounter preview window or the prepare screen.
 * battlePrepared sends the start request, and onBattleEnd sends the finish request, stores rewards
 * and the relative progress, then raises onBattleEndReceived. From the end dialog, the next-battle
 * and repeat actions each build a new mediator for the same encounter.
 */
using System;
using System.Collections.Generic;
using Core;
using Data;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Mission;
using Game.Quest;
using Game.Stat;
using GameGUI;
using GameGUI.Windows;
using GameGUI.Windows.Encounter;
using Server.Auxiliary;
using UnityEngine;


public class GUIEncounterMediator : GUIBaseBattleMediator
{
    private const string LogTag = "GUIEncounterMediator";

    /// <summary>
    /// These identifiers, _battleEpisode and _preBattleProgress are assigned only when the model
    /// returns a next episode; otherwise they stay null.
    /// </summary>
    private readonly string _encounterId;
    private readonly string _episodeId;
    private readonly LevelObjectWrapper _battleEpisode;
    private readonly Progress _preBattleProgress;
    private readonly IClientWithUI _clientWithUI;
    private readonly IMissionHelper _missionHelper;
    private readonly IPlayerState _playerState;

    private readonly IEncounterModel _encounterModel;

    protected override string serverBattleType
    {
        get { return "pve"; }
    }

    /// <summary>
    /// Auto battle is allowed only for extra encounters.
    /// </summary>
    protected override bool isAutobattleEnabled
    {
        get { return _encounterModel.isExtraEncounter; }
    }

    protected override BattleType battleType
    {
        // Extra encounters report SideEncounter; all others report MainEncounter.
        get { return _encounterModel.isExtraEncounter ? BattleType.SideEncounter : BattleType.MainEncounter; }
    }

    protected override string getArena()
    {
        return _encounterModel.arena;
    }

    public GUIEncounterMediator(ILog log, IGameModel gameModel,
        IGUIManager guiManager, IGOHeroFactory heroFactory,
        ISmartFactory<IEncounterModel> encounterModelFactory,
        IClientWithUI clientWithUI,
        string encounterId, BattleFlowParameters battleParameters, IMissionHelper missionHelper, IPlayerState playerState)
        : base(log, gameModel, guiManager, heroFactory)
    {
        _clientWithUI = clientWithUI;
        _missionHelper = missionHelper;
        _playerState = playerState;

        // missionId is set right after creation, before the episode and progress queries below.
        _encounterModel = encounterModelFactory.create() as IEncounterModel;
        _encounterModel.missionId = encounterId;

        LevelObjectWrapper battleEpisode = _encounterModel.getNextEncounterEpisode();
        // With no episode left, the presenter gets only the encounter id and, for non-extra
        // encounters, the current progress, and no battle is requested.
        if (battleEpisode == null)
        {
            EncounterPresenter encounterPresenter = IoCHelper.instantiate<EncounterPresenter>();
            encounterPresenter.init(encounterId, null,
                _encounterModel.isExtraEncounter ? null : _encounterModel.getProgress(), null,
                null, null);
            return;
        }

        _encounterId = encounterId;
        _episodeId = battleEpisode.id;
        _battleEpisode = battleEpisode;
        _parameters = battleParameters;

        // Captured before the battle so onBattleEnd can report previous against current progress.
        _preBattleProgress = _encounterModel.getProgress();
        battleStarted();
    }

    private void battleStarted()
    {
        IMissionModel missionModel = _gameModel.getMissionModel(_encounterId);
        // Without an active mission the error is logged and no request is made, so the flow stops
        // here.
        var mission = _missionHelper.getActiveMission(_encounterId);
        if (mission == null)
        {
            _log.LogErrorFormat(LogTag, "Can't get mission with id '{0}'", _encounterId);
            return;
        }
        // The preview request uses the active mission's id and the episode chosen in the
        // constructor; battleRequested runs on the response.
        requestBattle(new Data.Server.Battle.SMBattlePreviewParams()
            { mission = mission.mission.id, episode = _episodeId }, battleRequested, null);
    }

    private void battleRequested(Dictionary<string, object> data)
    {
        // With the preview window, the prepare screen opens only on the presenter's next event;
        // without it, the screen opens at once. This path reads _enemies[0], so at least one enemy
        // pack must exist by now.
        if (_parameters.isPreviewWindowAvailable)
        {
            EncounterPresenter encounterPresenter = IoCHelper.instantiate<EncounterPresenter>();
            encounterPresenter.onNext += () => { showPrepareScreen(); };
            // Extra encounters pass null progress, and the last argument is true for main
            // encounters and false for extra ones.
            encounterPresenter.init(_encounterId, _enemies[0].heroes,
                _encounterModel.isExtraEncounter ? null : _preBattleProgress, _encounterModel.rewards,
                _encounterModel.cooldownInfo,
                (bool?)!_encounterModel.isExtraEncounter);
            // |= can only turn modality on; a window that is already modal stays modal.
            _guiManager.currentWindow.isModal |= _parameters.isOpenDialogsModal;
        }
        else
        {
            showPrepareScreen();
        }
    }

    protected override void battlePrepared()
    {
        _battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
        // The start request is marked auto only when auto battle is on and debug auto battle is
        // off, so a debug auto battle sends false.
        _battleServer.sendStartBattle(!_isAutoBattleDebug && _isAutoBattle,
            battleServerPrepared);
    }

    protected override void onBattleEnd()
    {
        _battleServer.sendFinishBattle(_battleResult, (RecompenseHandle result) =>
        {
            _battleResult.rewards = result.recompense;
            _battleResult.resultRecompense = result;
            Progress afterBattleProgress = _encounterModel.getProgress();
            // Extra encounters carry no progress. Main ones take previous from the snapshot before
            // the battle, and current and max from the model after the finish response; e.g. 3
            // before and 4 after, out of 10, gives previous 3, current 4, max 10.
            if (_encounterModel.isExtraEncounter)
            {
                _battleResult.progress = null;
            }
            else
            {
                _battleResult.progress = new ProgressRelative
                {
                    previous = _preBattleProgress.current,
                    current = afterBattleProgress.current,
                    max = afterBattleProgress.max
                };
            }
            // The flag is set before onBattleEndReceived is raised, so listeners see complete
            // result data.
            _battleResult.resultDataReceived = true;
            if (onBattleEndReceived != null)
            {
                onBattleEndReceived();
            }
        });
    }

    protected override void showBattleEndDialogInner()
    {
        base.showBattleEndDialogInner();
        openBattleEndDialog();
    }

    private void openBattleEndDialog()
    {
        BattleEndPresenter battleEndPresenter = IoCHelper.instantiate<BattleEndPresenter>();
        battleEndPresenter.show(_parameters, _battleResult, getBattleEndModel(_battleResult),
            _battleResult.resultRecompense);
        // onClose goes through dialogEncounterClosed, so the handlers below can remove that same
        // delegate before closing the presenter and keep dialogClosed from running.
        battleEndPresenter.onClose += dialogEncounterClosed;
        battleEndPresenter.onNextBattle += () =>
        {
            battleEndPresenter.onClose -= dialogEncounterClosed;
            battleEndPresenter.close();
            // The next mediator skips the preview window and goes straight to preparation.
            _parameters.isPreviewWindowAvailable = false;
            if (_parameters.isReturnOnPreviousScreen)
            {
                // The new mediator is built through the IoC container with the encounter id and
                // the same parameters; its constructor picks the next episode and starts the flow
                // again.
                IoCUtility.instantiateWithDependencies<GUIEncounterMediator>(TheGame.ioc, _encounterId, _parameters);
            }
            else
            {
                battleEndPresenter.close();
            }

        };
        battleEndPresenter.onRepeat += () =>
        {
            battleEndPresenter.onClose -= dialogEncounterClosed;
            battleEndPresenter.close();
            _parameters.isPreviewWindowAvailable = false;
            // Repeat always builds a new mediator, whatever isReturnOnPreviousScreen says.
            IoCUtility.instantiateWithDependencies<GUIEncounterMediator>(TheGame.ioc, _encounterId, _parameters);
        };
    }

    protected override RecompenseHelper getBattlePrice()
    {
        return new RecompenseHelper();
    }

    private void dialogEncounterClosed()
    {
        dialogClosed();
    }

    /// <summary>
    /// Checks in order: a win with claimable rewards gives Claim; otherwise a win after the
    /// tutorial gives NextBattle; a loss gives Retry when replay is allowed; every other case,
    /// including a win before the tutorial ends, gives Continue.
    /// </summary>
    private BattleEndMode getBattleEndModel(BattleResult battleResult)
    {
        if (battleResult.isWin)
        {
            if (battleResult.rewards.getInfo().hasClaimable)
            {
                return BattleEndMode.Claim;
            }

            if (_playerState.state.getGlobalFlag(GlobalFlags.tutorial_finished))
            {
                return BattleEndMode.NextBattle;
            }
        }
        else if (_parameters.isReplayButtonAvailable)
        {
            return BattleEndMode.Retry;
        }

        return BattleEndMode.Continue;
    }

    protected override void initStatData()
    {
        base.initStatData();
        // Each field is registered as a delegate, so values such as _episodeId are read when the
        // aggregator invokes them, not at registration.
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "battle_reason",
            EventFieldType.td, () => "pve");
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "mission_id",
            EventFieldType.td16, () => _encounterId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "episode_id",
            EventFieldType.td16, () => _episodeId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "VIP_type",
            EventFieldType.pd16, () => _encounterModel.vipMultiplierType);

        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleHeroStamina, "mission_id",
            EventFieldType.td16, () => _encounterId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleHeroStamina, "episode_id",
            EventFieldType.td16, () => _episodeId);
    }
}
