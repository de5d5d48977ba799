/*
 * Runs a tournament battle against one opponent. The constructor stores ids and services and
 * requests a battle preview at once. The response records both players' places before the battle,
 * opens the prepare screen and keeps that screen's lock state in step with tournament changes.
 * Once the battle starts, the mediator watches for the tournament finishing mid-fight and, if it
 * does, reports a loss. At the end, the finish request is sent, and onBattleEndReceived is raised
 * only on the next tournament change, when the attacker's new place can be set. The
 * onTournamentChange handlers each unsubscribe themselves once their condition is met.
 */
using System;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Tournament;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.PvP.Tournaments;
using Game.Stat;
using GameGUI;
using GameGUI.Windows;
using GameGUI.Windows.Tournament;
using Server;
using Server.Auxiliary;
using UnityEngine;

public class GUIPVPMediator : GUIBaseBattleMediator
{
    #region Fields

    private const string LogTag = "GUIPVPMediator";
    private const string BattleScreenName = "BattleScreen";

    private readonly ISimpleLibrary<TournamentTemplate> _tournamentsLibrary;
    private readonly ITournamentModel _tournamentModel;
    private readonly IPlayerState _playerState;
    private readonly IServer _server;
    private readonly string _tourId;
    /// <summary>
    /// Holds the opponent's user id: it is sent as enemy_id and looked up in the tournament data.
    /// </summary>
    private readonly string _userId;
    private readonly string _tournamentIdent;

    #endregion
    #region Constructors

    public GUIPVPMediator(ILog log, IGameModel gameModel, IGUIManager guiManager,
        IGOHeroFactory heroFactory, ISimpleLibrary<TournamentTemplate> tournamentsLibrary,
        ITournamentModel tournamentModel, IPlayerState playerState, IServer server, 
        string tourId, string encounterId, string tournamentIdent,
        BattleFlowParameters battleParameters) : base(log, gameModel, guiManager, heroFactory)
    {
        _tourId = tourId;
        _userId = encounterId;
        _tournamentIdent = tournamentIdent;
        _parameters = battleParameters;
        _tournamentsLibrary = tournamentsLibrary;
        _tournamentModel = tournamentModel;
        _playerState = playerState;
        _server = server;
        // The preview request goes out from the constructor, so init always runs after it; its
        // callback is used only when startBattle runs.
        battleStarted();
    }

    #endregion
    #region Properties

    protected override BattleType battleType
    {
        get { return BattleType.Tournament; }
    }

    protected override string serverBattleType
    {
        get { return "tour"; }
    }

    #endregion
    #region Members for starting battle


    public void init(Action onBattleStarted)
    {
        _onBattleStarted = onBattleStarted;            
    }

    protected override string getArena()
    {
        // The candidates are all BattleArena names except Intro and any name containing "Landmark"
        // or "All".
        string[] possibleArenas = Array.FindAll(Enum.GetNames(typeof (BattleArena)),
            arena => arena != BattleArena.Intro.ToString() && !arena.Contains("Landmark") && !arena.Contains("All"));
        // Random is seeded with the current millisecond, 0 to 999, so two mediators created in the
        // same millisecond pick the same arena.
        return possibleArenas[new System.Random(DateTime.Now.Millisecond).Next(possibleArenas.Length)];
    }

    private void battleStarted()
    {
        requestBattle(new SMBattlePreviewParams { ident = _tourId, enemy_id = _userId }, userMessage =>
        {
            GOTournaments playerTournament = _playerState.state.tournaments;
            GOTournamentData tournamentData;
            // If the tournament is not among the player's available ones, the error is logged and
            // the prepare screen never opens.
            if (!playerTournament.available.TryGetValue(_tourId, out tournamentData))
            {
                _log.LogErrorFormat(LogTag, "Can't find tournament {0}!", _tourId);
                return;
            }
            UserWrapper attacker = getUserById(_server.userId);
            UserWrapper defender = getUserById(_userId);
            // The defender's place is kept because a winning attacker takes it.
            _defenderPlace = defender.place;
            _battleResult.tournamentResult = new TournamentResult
            {
                attackerPlaceBeforeBattle = attacker.place,
                defenderPlaceBeforeBattle = defender.place,
            };

            showPrepareScreen();
            // updateStatus is subscribed after the prepare screen is requested and runs once right
            // away to set the first lock state.
            _tournamentModel.onTournamentChange += updateStatus;
            updateStatus();
        }, null);
    }

    protected override void startBattle(BattleScreen screen)
    {
        // Storing the screen lets checkTournamentFinished act only once a battle is under way.
        _currentBattleScreen = screen;
        base.startBattle(screen);
        if (_onBattleStarted != null)
        {
            _onBattleStarted();
        }

        // From here on, a tournament change can end the running battle.
        _tournamentModel.onTournamentChange += checkTournamentFinished;
    }

    protected override void autoBattle(bool isDebug)
    {
        // Auto battle is refused with a message when the enemy has no hero packs.
        if (_enemies == null || _enemies.Count == 0)
        {
            MessageBoxWindow.showMessage(string.Format("Enemy {0} doesn't have heroes in team!", _userId));
            return;
        }
        base.autoBattle(isDebug);
    }

    protected override void battlePrepared()
    {
        // The checks run in order: the tournament is still active, then enemy packs exist; either
        // failure shows a message and sends no start request.
        if (!_playerState.state.tournaments.tournamentActive(_tourId))
        {
            MessageBoxWindow.showMessage("pvp/tournament/message/over_message");
            return;
        }

        if (_enemies == null || _enemies.Count == 0)
        {
            MessageBoxWindow.showError(string.Format("Enemy {0} doesn't have heroes in team!", _userId));
            return;
        }

        _battleResult.heroesBeforeBattle = heroesCopy(_playerState.state.heroes.team);
        _battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared);
    }


    #endregion

    #region BattleEndMembers

    protected override void onBattleEnd()
    {
        // The mid-battle watcher is swapped for tournamentUpdated, so the result is reported only
        // after tournament data changes following the finish request.
        _tournamentModel.onTournamentChange -= checkTournamentFinished;
        _tournamentModel.onTournamentChange += tournamentUpdated;
        _waitForTournamentUpdate = true;
        _battleServer.sendFinishBattle(_battleResult, result =>
        {
            _battleResult.rewards = result.recompense;
            _battleResult.resultRecompense = result;
            // This callback stores the result data but does not raise onBattleEndReceived;
            // tournamentUpdated does.
            _battleResult.resultDataReceived = true;
        });
    }

    private void tournamentUpdated()
    {
        _tournamentModel.onTournamentChange -= tournamentUpdated;

        UserWrapper attaker = getUserById(_server.userId);
        // A win moves the attacker to the defender's place from before the battle; a loss uses the
        // attacker's place from the updated data. E.g. attacker 12 beating defender 5 records 5.
        _battleResult.tournamentResult.attackerPlaceAfterBattle = _battleResult.isWin ? _defenderPlace : attaker.place;

        if (onBattleEndReceived != null)
        {
            onBattleEndReceived();
        }
    }

    protected override void showBattleEndDialogInner()
    {
        base.showBattleEndDialogInner();
        BattleEndPresenter battleEndPresenter = IoCHelper.instantiate<BattleEndPresenter>();
        battleEndPresenter.show(_parameters, _battleResult, getBattleEndMode(_battleResult),
            _battleResult.resultRecompense);
        battleEndPresenter.onClose += dialogClosed;
        // Repeat removes onClose before closing so dialogClosed does not run, then builds a new
        // mediator against the same opponent with the same parameters.
        battleEndPresenter.onRepeat += () =>
        {
            battleEndPresenter.onClose -= dialogClosed;
            battleEndPresenter.close();

            IoCUtility.instantiateWithDependencies<GUIPVPMediator>(TheGame.ioc, _tourId, _userId, _tournamentIdent, _parameters);
        };
    }

    /// <summary>
    /// Returns Continue for every result.
    /// </summary>
    private BattleEndMode getBattleEndMode(BattleResult battleResult)
    {
        return BattleEndMode.Continue;
    }

    #endregion

    #region Utility Stuff
    protected override RecompenseHelper getBattlePrice()
    {
        return new RecompenseHelper();
    }

    /// <summary>
    /// Returns userId's wrapper as seen by the current server user, or null when the tournament is
    /// no longer available.
    /// </summary>
    private UserWrapper getUserById(string userId)
    {
        GOTournamentData tournamentData;
        if (_playerState.state.tournaments.available.TryGetValue(_tourId, out tournamentData))
        {
            return tournamentData.userWrapped(_server.userId, userId);
        }
        return null;
    }

    private void updateStatus()
    {
        // When the prepare presenter is gone or not loaded, the handler unsubscribes itself and
        // stops tracking.
        if (_preparePresenter == null || !_preparePresenter.loaded)
        {
            _tournamentModel.onTournamentChange -= updateStatus;
            return;
        }
        if (!_playerState.state.tournaments.tournamentActive(_tourId))
        {
            _preparePresenter.lockMe("pvp/tournament/message/over_message", LockReason.Error);
            return;
        }

        UserWrapper user = getUserById(_userId);
        // A missing or non-attackable opponent locks the screen; otherwise it is unlocked, so a
        // later change can undo an earlier lock.
        if (user == null || !user.isAttackable)
        {
            _preparePresenter.lockMe("dialog/general/button/battle_unavailable", LockReason.Error);
        }
        else
        {
            _preparePresenter.unlockMe();
        }
    }

    private void checkTournamentFinished()
    {
        // Acts only when the tournament exists, its status is Finished and a battle screen has
        // been stored.
        if (_playerState.state.tournaments.available.ContainsKey(_tourId) &&
            (TournamentStatus)_playerState.state.tournaments.available[_tourId].status == TournamentStatus.Finished &&
            _currentBattleScreen != null)
        {
            // Unsubscribing first keeps later change events from showing the message again.
            _tournamentModel.onTournamentChange -= checkTournamentFinished;
            MessageBoxWindow.showMessage("pvp/tournament/message/over_message", () =>
            {
                // Confirming the message leaves only if a battle screen is still current.
                if (_guiManager.currentScreen is BattleScreen)
                {
                    _guiManager.openPreviousScreen();
                }
            }, false);

            if (BattleController.instance != null)
            {
                // shot_paused is dispatched only when a BattleController instance exists.
                _eventDispatcher.executeEvent("shot_paused");
            }
            // A loss with no killed enemies is sent as the finish request, with an empty callback.
            _battleServer.sendFinishBattle(new BattleResult { isWin = false, killedEnemies = new int[0] }, result => { });
        }
    }

    #endregion

    #region Members

    private bool _waitForTournamentUpdate;
    private BattleScreen _currentBattleScreen;
    private int _defenderPlace;
    private Action _onBattleStarted;

    #endregion

    protected override void initStatData()
    {
        base.initStatData();
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvP, "battle_reason",
            EventFieldType.td, () => "pvp_tour");
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvP, "tour_type",
            EventFieldType.gd16, () => _tournamentsLibrary.itemById(_tournamentIdent).ident);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvP, "tour_id",
            EventFieldType.s, () => _tourId);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvP, "attacker_place",
            EventFieldType.td16, () => _battleResult.tournamentResult.attackerPlaceBeforeBattle);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvP, "defender_place",
            EventFieldType.td16, () => _battleResult.tournamentResult.defenderPlaceBeforeBattle);

        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleHeroStamina, "tournament_type",
            EventFieldType.gd16, () => _tournamentsLibrary.itemById(_tournamentIdent).ident);
    }
}
