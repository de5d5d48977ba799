/*
 * Runs a battle set up entirely from a local settings object, with no server exchange. init stores
 * the flow parameters and settings, builds the enemy heroes and then calls battlePrepared straight
 * away, which snapshots the player's team and continues with battleServerPrepared. The attack
 * probability, the arena and the player heroes are all read from the same settings. When the
 * controller ends the battle, subscribers to onBattleEnded receive the win flag.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Battle;
using BattleSettings = Game.Battle.TestBattle.BattleSettings;
using Game.Mission;
using Game.Quest;

using HeroData = Game.Battle.TestBattle.HeroData;

public class GUIEditorMediator : GUIBaseBattleMediator
{
    private const string LogTag = "GUIEditorMediator";

    public event Action<bool> onBattleEnded;

    /// <summary>
    /// Set only by init; currentAttackProbability, getArena and getPlayerHeroes all read it, so
    /// init must run before the base class asks for any of them.
    /// </summary>
    private BattleSettings _battleSettings;

    public GUIEditorMediator(ILog log, IGameModel gameModel, GameGUI.IGUIManager guiManager,
        IGOHeroFactory heroFactory, IMissionHelper missionHelper, IHeroesLibrary heroesLibrary)
        : base(log, gameModel, guiManager, heroFactory)
    {
        // The library is used only here: update is called once per construction and the reference
        // is not kept.
        heroesLibrary.update();
    }

    protected override int currentAttackProbability
    {
        get { return _battleSettings.attackProbability; }
    }

    protected override bool isUseFatality()
    {
        return true;
    }

    protected override bool isUseTactic()
    {
        return true;
    }

    protected override string getArena()
    {
        return _battleSettings.arena.ToString();
    }

    public void init(Game.Battle.BattleFlowParameters battleParameters, BattleSettings battleSettings, string modifier)
    {
        // The literal "none" becomes an empty modifier; any other value, including an empty
        // string, is kept as given.
        _modifier = modifier == "none" ? string.Empty : modifier;
        _parameters = battleParameters;
        _battleSettings = battleSettings;
        // All enemies go into one pack, so _enemies holds exactly one element after init, even
        // when every entry is skipped and the pack is empty.
        _enemies = new List<HeroesPack> { new HeroesPack
        {
            heroes = getHeroes(this._battleSettings.enemies.ToArray(), HeroSide.Enemy)
        } };

        GOPlayerExtension.getGlobalFlag(_gameModel.player, GlobalFlags.booster_screen_portrait_interactive);

        // Preparation runs at the end of init, not on a server response, so _parameters and
        // _battleSettings must already be assigned here.
        battlePrepared();
    }

    public void startAutoBattle()
    {
        autoBattle(true);
    }

    protected override Game.Battle.IBattleController initBattle(IBattleScreen screen)
    {
        var result = base.initBattle(screen);
        // The handler that returns to the previous screen is attached only for battles that are
        // not auto battles.
        if (!_isAutoBattle)
        {
            result.onShowEndDialog += _guiManager.openPreviousScreen;
        }
        // The win flag is read from _battleResult when the controller raises onBattleEnd.
        result.onBattleEnd += () =>
        {
            if (onBattleEnded != null)
            {
                onBattleEnded(_battleResult.isWin);
            }
        };
        return result;
    }

    protected override GOHero[] getPlayerHeroes()
    {
        return getHeroes(_battleSettings.allies.ToArray(), HeroSide.Player);
    }

    protected override Game.Auxiliary.RecompenseHelper getBattlePrice()
    {
        return new Game.Auxiliary.RecompenseHelper();
    }

    protected override void battlePrepared()
    {
        _battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
        // An empty dictionary takes the place of server data.
        battleServerPrepared(new Dictionary<string, object>());
    }

    protected override void onBattleEnd()
    {
        // Result data counts as received at once because no finish request is sent.
        _battleResult.resultDataReceived = true;
        if (onBattleEndReceived != null)
        {
            onBattleEndReceived();
        }
    }

    /// <summary>
    /// Entries named "none" in any letter case are skipped, so three entries with one "None" give a
    /// two-hero array; the last factory argument is always 0, and each hero gets the given side.
    /// </summary>
    private GOHero[] getHeroes(HeroData[] heroes, HeroSide side)
    {
        List<GOHero> res = new List<GOHero>();
        for (int i = 0; i < heroes.Length; i++)
        {
            if (heroes[i].heroName.ToLower() == "none")
            {
                continue;
            }

            GOHero hero = this._heroFactory.getHero(heroes[i].heroName, heroes[i].heroLevel,
                heroes[i].heroEnhanceLevel, 0);
            hero.Side = side;
            res.Add(hero);
        }
        return res.ToArray();
    }
}
