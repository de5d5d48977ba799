/*
 * Runs a battle against another player's ship. initBattle stores the ship data, the group and the
 * flow parameters, then requests a preview; the response opens a preview window or the prepare
 * screen. When preparation completes, battlePrepared sends a second battle request for the same
 * group and rival, and sends the start request only from that request's callback. The finish
 * response stores the rewards and raises onBattleEndReceived. The end dialog opens only when the
 * parameters ask for it, and the battle price comes from the ship template.
 */
using System.Collections.Generic;
using Core;
using Data;
using Data.GameObjects;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Stat;
using GameGUI;
using GameGUI.Windows;
using Server;
using Server.Auxiliary;
using UnityEngine;


public class GUIPvPShipBattleMediator : GUIBaseBattleMediator
{
    private const string LogTag = "GUIPvPShipBattleMediator";

    /// <summary>
    /// Set by initBattle; the requests, the price and the stat fields read these, so initBattle
    /// must run first.
    /// </summary>
    private PvPShipWrapper _shipData;
    private string _shipGroup;
    
    #region Properties

    protected override string serverBattleType
    {
        get { return "pvp_ship"; }
    }

    protected override BattleType battleType
    {
        get { return BattleType.PvPShip; }
    }

    protected override string getArena()
    {
        return BattleArena.Ship.ToString();
    }

    #endregion

    public GUIPvPShipBattleMediator(ILog log, IGameModel gameModel, IGUIManager guiManager,
        IGOHeroFactory heroFactory) : base(log, gameModel, guiManager, heroFactory)
    {

    }

    public void initBattle(PvPShipWrapper shipData, string shipGroup, Game.Battle.BattleFlowParameters battleParameters)
    {
        _shipData = shipData;
        _shipGroup = shipGroup;
        _parameters = battleParameters;
        // The ship group is the request ident, and the rival's user id is sent as a string.
        requestBattle(new SMBattlePreviewParams { ident = _shipGroup, enemy_id = _shipData.shipData.user_id.ToString() },
            (Dictionary<string, object> data) =>
        {
            showPreview();
        }, null);
    }

    private void showPreview()
    {
        // The preview window path reads _enemies[0], so at least one enemy pack must exist; its
        // next event opens the prepare screen.
        if (_parameters.isPreviewWindowAvailable)
        {
            BattlePresenter battlePresenter = IoCHelper.instantiate<BattlePresenter>();
            battlePresenter.init(_shipData, _enemies[0].heroes);
            battlePresenter.onNext += showPrepareScreen;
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
        // A new battle request is sent before starting, and the start request goes out only from
        // its callback.
        _battleServer.requestBattle(serverBattleType,
            new SMBattlePreviewParams { ident = _shipGroup, enemy_id = _shipData.shipData.user_id.ToString() },
            (Dictionary<string, object> data) =>
            {
                _battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared);
            });
    }

    protected override void onBattleEnd()
    {
        _battleServer.sendFinishBattle(_battleResult, result =>
        {
            _battleResult.resultRecompense = result;
            _battleResult.rewards = result.recompense;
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
        // Without the end sequence, no dialog opens and the recompense handle is disposed here
        // instead of being passed to the presenter.
        if (_parameters.isShowEndSequence)
        {
            BattleEndPresenter battleEndPresenter = IoCHelper.instantiate<BattleEndPresenter>();
            battleEndPresenter.show(_parameters, _battleResult, getBattleEndMode(_battleResult),
                _battleResult.resultRecompense);
            battleEndPresenter.onClose += dialogClosed;
        }
        else
        {
            _battleResult.resultRecompense.Dispose();
        }
    }

    protected override void dialogClosed()
    {
        // Goes back only when the flow asks for it, the battle screen is current and the stack has
        // more than one screen, so the last screen is never popped.
        if (_parameters.isReturnOnPreviousScreen)
        {
            if (_guiManager.currentScreen is BattleScreen && _guiManager.screenStackSize > 1)
            {
                _guiManager.openPreviousScreen();
            }
        }
    }

    protected override RecompenseHelper getBattlePrice()
    {
        return _shipData.template.battle_price;
    }

    private GOHero[] getEnemies()
    {
        List<GOHero> res = new List<GOHero>();
        for (int i = 0; i < _shipData.shipData.team.Count; i++ )
        {
            GOMissionHero heroData = _shipData.shipData.team[i];
            GOHero hero = _heroFactory.getHero(heroData.id, heroData);
            hero.Side = HeroSide.Enemy;
            res.Add(hero);
        }
        return res.ToArray();
    }

    /// <summary>
    /// A win gives Claim and a loss gives Continue.
    /// </summary>
    private BattleEndMode getBattleEndMode(BattleResult battleResult)
    {
        if (battleResult.isWin)
        {
            return BattleEndMode.Claim;
        }

        return BattleEndMode.Continue;
    }

    protected override void initStatData()
    {
        base.initStatData();
        
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPShip, "battle_reason",
            EventFieldType.td, () => "pvp_ship");
        // The ship type and rival id are read from _shipData each time the aggregator invokes
        // these delegates.
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPShip, "pvp_ship_type",
            EventFieldType.td16, () => _shipData.template.ident);
        _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPShip, "pvp_ship_rival_id",
            EventFieldType.ui32, () => _shipData.shipData.user_id);
    }
}
