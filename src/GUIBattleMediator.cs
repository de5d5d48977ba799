/*
 * Runs a PvE mission episode battle on top of the base battle flow. The public initBattle checks
 * that the mission is active and asks the server for the battle; battleRequested reads the
 * episode's win reward and shows an optional preview before the prepare screen. battlePrepared
 * snapshots the team and asks the server to start, and onBattleEnd sends the result and waits for
 * the recompense. The end dialog then picks Claim, Retry or Continue and can repeat the episode
 * through a new mediator.
 */
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Game;
using Game.TechTree;
using Game.Battle;
using Game.Mission;
using Game.Auxiliary;
using Game.Stat;
using Data.Server.Battle;

using GameGUI;
using GameGUI.Windows;
using Server.Auxiliary;

public class GUIBattleMediator : GUIBaseBattleMediator
{
    private const string LogTag = "GUIBattleMediator";
    protected readonly IMissionHelper _missionHelper;
    protected string _missionId;
    protected string _battleId;
    protected BattleType _type;
    protected MissionWrapper _missionWrapper;

    public GUIBattleMediator(ILog log,
                             IGameModel gameModel,
                             IGUIManager guiManager,
                             IGOHeroFactory heroFactory,
                             IMissionHelper missionHelper)
        : base(log, gameModel, guiManager, heroFactory)
    {
        _missionHelper = missionHelper;
    }

    protected override BattleType battleType { get { return _type; } }

    protected override string serverBattleType { get { return "pve"; } }

    /// <summary>
    /// Episode difficulty for the base flow; a value of 0 makes it use the server's
    /// probability_attack instead.
    /// </summary>
    protected override int currentAttackProbability
    {
        get
        {
            return _missionWrapper.missionTemplate.episodes[_battleId].battle_difficulty;
        }
    }

    protected override string getArena()
    {
        GOMissionTemplate template = _missionWrapper.missionTemplate;
        // Encounter missions keep one arena on the template; other types choose it per episode.
        return template.type == "encounter" ? template.battle_arena : template.episodes[_battleId].battle_arena;
    }

    /// <summary>
    /// Entry point; the mission must already be active, otherwise it logs the error and no request
    /// is made.
    /// </summary>
    public void initBattle(BattleType type, string missionId, string battleId, BattleFlowParameters battleParameters)
    {
        _missionId = missionId;
        _battleId = battleId;
        _parameters = battleParameters;
        _type = type;

        _missionWrapper = _missionHelper.getActiveMission(missionId);
        if (_missionWrapper == null)
        {
            _log.LogErrorFormat(LogTag, "Mission '{0}' hasn't been started!", missionId);
            return;
        }

        requestBattle(new SMBattlePreviewParams { mission = _missionWrapper.mission.id, episode = battleId }, battleRequested, null);
    }

    private void battleRequested(Dictionary<string, object> data)
    {
        GOMission mission = _missionWrapper.mission;
        GOMissionTemplate template = _missionWrapper.missionTemplate;

        // The reward shown in the preview is the episode's win action rewards, so the episode must
        // define a win action.
        _reward = template.episodes[_battleId].actions["win"].rewards;
        if (_parameters.isPreviewWindowAvailable)
        {
            BattlePresenter battlePresenter = IoCHelper.instantiate<BattlePresenter>();
            battlePresenter.init(_type, _battleId, _enemies[0].heroes, _reward, null);
            battlePresenter.onNext += () =>
            {
                showPrepareScreen();
            };

            _guiManager.currentWindow.isModal |= _parameters.isOpenDialogsModal;
        }
        else
        {
            showPrepareScreen();
        }
    }

    /// <summary>
    /// The team snapshot is taken before the start request so the base can later copy the same
    /// heroes by id as heroesAfterBattle.
    /// </summary>
    protected override void battlePrepared()
    {
        _battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
        _battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared, null);
    }

    protected override void onBattleEnd()
    {
        // Without the end sequence, stats are sent right away with the current result, before the
        // server's finish reply.
        if (!_parameters.isShowEndSequence)
        {
            BattleController.instance.sendStat(_battleResult, false);
        }

        _battleServer.sendFinishBattle(_battleResult, result =>
        {
            _battleResult.resultRecompense = result;
            _battleResult.rewards = result.recompense;

            // Set before invoking the queued callbacks, so a showBattleEndDialog call after this
            // point shows the dialog at once instead of queuing.
            _battleResult.resultDataReceived = true;
            if(onBattleEndReceived != null)
            {
                onBattleEndReceived();
            }
        });
    }

    protected override void showBattleEndDialogInner()
    {
        base.showBattleEndDialogInner();
        
        if (_parameters.isShowEndSequence)
        {
            BattleEndPresenter end = IoCHelper.instantiate<BattleEndPresenter>();
            end.show(_parameters, _battleResult, getBattleEndMode(_battleResult), _battleResult.resultRecompense);
            end.onClose += dialogClosed;
            // Repeat detaches dialogClosed so closing does not leave the screen, then runs the
            // same mission and episode in a new mediator, skipping the preview on the shared
            // parameters.
            end.onRepeat += () =>
            {
                end.onClose -= dialogClosed;
                end.close();
                _parameters.isPreviewWindowAvailable = false;
                GUIBattleMediator initer = IoCHelper.instantiate<GUIBattleMediator>();
                initer.initBattle(_type, _missionId, _battleId, _parameters);
            };
        }
        else
        {
            // Without an end dialog nothing else reads the recompense result here, so it is
            // disposed at once.
            _battleResult.resultRecompense.Dispose();
        }
    }

    /// <summary>
    /// Same return check as the base, without calling shutdown.
    /// </summary>
    protected override void dialogClosed()
    {
        if (_parameters.isReturnOnPreviousScreen && _guiManager.currentScreen is BattleScreen && _guiManager.screenStackSize > 1)
        {
            _guiManager.openPreviousScreen();
        }
    }

    protected override RecompenseHelper getBattlePrice()
    {
        return new RecompenseHelper();
    }

    /// <summary>
    /// A win with non-empty rewards gives Claim and a loss with replay allowed gives Retry; a win
    /// with null rewards, for example, falls through to Continue.
    /// </summary>
    private BattleEndMode getBattleEndMode(BattleResult battleResult)
    {
        if (battleResult.isWin)
        {
            if (battleResult.rewards != null)
            {
                if (!RecompenseHelperInfo.getInfo(battleResult.rewards).isEmpty)
                {
                    return BattleEndMode.Claim;
                }
            }
        }
        else
        {
            if (_parameters.isReplayButtonAvailable)
            {
                return BattleEndMode.Retry;
            }
        }
        return BattleEndMode.Continue;
    }
    
    /// <summary>
    /// Field values are lambdas read when stats are sent; the mission template is captured now,
    /// while ids are read from the fields at that time.
    /// </summary>
    protected override void initStatData()
    {
        base.initStatData();
        GOMissionTemplate template = _missionWrapper.missionTemplate;
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "battle_reason", EventFieldType.td, () => "pve");
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "mission_id", EventFieldType.td16, () => _missionId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "episode_id", EventFieldType.td16, () => _battleId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "VIP_type", EventFieldType.pd16,
                                                () => template.episodes[_battleId].vip_multiplier_type);
        
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleHeroStamina,
                                               "mission_id",
                                               EventFieldType.td16,
                                               () => _missionId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleHeroStamina,
                                               "episode_id",
                                               EventFieldType.td16,
                                               () => _battleId);
    }
}
