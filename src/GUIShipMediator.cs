/*
 * Starts a PvE battle on the ship arena for one episode of an active mission, building on
 * GUIBattleMediator. initBattle stores the ids, parameters and type, looks up the active mission
 * and requests a preview. The response reads the episode's win rewards from the mission template
 * and opens a preview presenter whose next event leads to the prepare screen.
 */
using System.Collections.Generic;
using Core;
using Data;
using Data.GameObjects;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Mission;
using GameGUI;
using GameGUI.Windows;
using Server.Auxiliary;
using UnityEngine;


public class GUIShipMediator : GUIBattleMediator
{
    private const string LogTag = "GUIShipMediator";

    protected override string serverBattleType
    {
        get { return "pve"; }
    }

    protected override string getArena()
    {
        return BattleArena.Ship.ToString();
    }

    protected override BattleType battleType
    {
        get { return BattleType.PvPShip; }
    }

    public GUIShipMediator(ILog log, IGameModel gameModel, IGUIManager guiManager, IGOHeroFactory heroFactory, 
        IMissionHelper missionHelper) 
        : base (log, gameModel, guiManager, heroFactory, missionHelper)
    {

    }

    public void initBattle(BattleType type, string missionId, string battleId, BattleFlowParameters battleParameters)
    {
        _missionId = missionId;
        _battleId = battleId;
        _parameters = battleParameters;
        _type = type;

        _missionWrapper = _missionHelper.getActiveMission(missionId);
        // Without an active mission the error is logged and no request is sent.
        if (_missionWrapper == null)
        {
            _log.LogErrorFormat(LogTag, "Mission '{0}' hasn't been started!", missionId);
            return;
        }
        requestBattle(new SMBattlePreviewParams { mission = _missionWrapper.mission.id, episode = battleId }, battleRequested, null);
    }

    private void battleRequested(Dictionary<string, object> data)
    {
        GOMissionTemplate missionTemplate = _missionWrapper.missionTemplate;
        // Both the episode under _battleId and its "win" action are read by indexer, so both must
        // exist in the template.
        GOLevelObject episode = missionTemplate.episodes[_battleId];
        _reward = episode.actions["win"].rewards;

        BattlePresenter battlePresenter = IoCHelper.instantiate<BattlePresenter>();
        // The presenter always gets PvPShip as its type, whatever _type holds, and an empty price.
        battlePresenter.init(BattleType.PvPShip, _battleId, _enemies[0].heroes, _reward, new RecompenseHelper());
        // The captain is shown with id -1, offline status and the episode's player avatar and
        // name.
        battlePresenter.setCaptain(-1, episode.player_avatar, episode.player_name, ProfileStatus.offline, 0, true);
        battlePresenter.onNext += () => { showPrepareScreen(); };
        _guiManager.currentWindow.isModal |= _parameters.isOpenDialogsModal;
    }
}
