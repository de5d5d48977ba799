/*
 * Runs the client side of one battle: a server request for enemies and battle options, an optional
 * prepare window, the battle screen and controller, then the end dialog. requestBattle fills
 * _enemies, _autoBattlePrice, _enemyBuffs and _modifier from the server answer and hands control
 * to the subclass callback. The subclass's battlePrepared must reach battleServerPrepared, which
 * opens the BattleScreen and runs startBattle and initBattle. When the controller ends, battleEnd
 * calls the subclass's onBattleEnd, and the end dialog waits on onBattleEndReceived until
 * _battleResult.resultDataReceived is set.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Battle.Generator;
using Game.Quest;
using Game.Stat;
using Game.TechTree;
using GameGUI;
using GameGUI.Windows;
using Server.Auxiliary;

public abstract class GUIBaseBattleMediator : GUIMediator
{
    private const string LogTag = "GUIBattleMediator";
    /// <summary>
    /// Replaced wholesale by subclasses before a flow starts, so any default set here only lasts
    /// until then.
    /// </summary>
    protected BattleFlowParameters _parameters = new BattleFlowParameters();
    protected ILog _log;
    protected IBattleServer _battleServer;
    protected IGameModel _gameModel;
    protected IGOHeroFactory _heroFactory;
    protected BattleResult _battleResult;
    protected BattlePreparePresenter _preparePresenter;
    protected IEventDispatcher _eventDispatcher;
    protected IGlobalBuffer _globalBuffer;
    protected List<HeroesPack> _enemies;
    protected RecompenseHelper _reward;
    protected RecompenseHelper _battlePrice;
    protected RecompenseHelper _autoBattlePrice = new RecompenseHelper();
    /// <summary>
    /// Starting value only; battleServerPrepared overwrites it before initBattle reads it.
    /// </summary>
    protected int _attackProbability = 75;
    protected Dictionary<string, float> _enemyBuffs = new Dictionary<string, float>();
    protected IStatDataAggregator _statDataAggregator;

    protected abstract void battlePrepared();
    protected abstract void onBattleEnd();
    protected abstract string getArena();
    protected abstract RecompenseHelper getBattlePrice();

    protected bool _isAutoBattleActive;
    protected bool _isAutoBattle;
    protected bool _isAutoBattleDebug;

    protected string _modifier;
    protected bool _battleEndShowed;
    /// <summary>
    /// Callbacks queued until the server's finish reply arrives; a subclass raises it after setting
    /// resultDataReceived.
    /// </summary>
    protected Action onBattleEndReceived;

    protected GUIBaseBattleMediator(ILog log, IGameModel gameModel, IGUIManager guiManager, IGOHeroFactory heroFactory) : base(guiManager)
    {
        _log = log;
        _gameModel = gameModel;
        _heroFactory = heroFactory;
        _battleServer = getBattleServer();
        _battleResult = new BattleResult();
        _statDataAggregator = TheGame.ioc.getClass<IStatDataAggregator>();
        _eventDispatcher = TheGame.ioc.getClass<IEventDispatcher>();
        _globalBuffer = TheGame.ioc.getClass<IGlobalBuffer>();
        // Clears battle stat groups at construction so fields registered by an earlier mediator
        // are not sent with this one.
        removeStatData();
    }

    /// <summary>
    /// Takes the first enemy pack when the parameters allow showing enemies, otherwise the heroes
    /// from GOHeroUnknown.getThree().
    /// </summary>
    protected virtual GOHero[] previewEnemies { get { return _parameters.isEnemyHeroesInPreviewAvailable ? _enemies[0].heroes : GOHeroUnknown.getThree(); } }

    private void shutdown() { }

    #region old server logic

    protected virtual string serverBattleType { get { return string.Empty; } }

    protected virtual BattleType battleType { get { return BattleType.All; } }

    protected virtual int currentAttackProbability { get { return 0; } }

    protected virtual bool isAutobattleEnabled { get { return true; } }

    private string _arenaName;
    /// <summary>
    /// Cached after the first non-empty result; a battleArena in the parameters wins over the
    /// subclass's getArena, and if both are empty it is recomputed on each read.
    /// </summary>
    protected string arenaName
    {
        get
        {
            if (string.IsNullOrEmpty(_arenaName))
            {
                _arenaName = !string.IsNullOrEmpty(_parameters.battleArena) ? _parameters.battleArena : getArena();
            }
            return _arenaName;
        }
    }
    #endregion

    protected virtual IBattleServer getBattleServer()
    {
        return IoCHelper.instantiate<BattleServer>();
    }

    protected virtual bool isUseTactic()
    {
        return _gameModel.getGlobalFlag(GlobalFlags.tactics);
    }

    protected virtual bool isUseFatality()
    {
        return _gameModel.getGlobalFlag(GlobalFlags.fatality);
    }

    /// <summary>
    /// Surrender is offered only in a manual battle, never against a Boss, and only while the
    /// global surrender flag is on.
    /// </summary>
    protected virtual bool canSurrend()
    {
        return !_isAutoBattle && battleType != BattleType.Boss && _gameModel.getGlobalFlag(GlobalFlags.surrender_on);
    }

    #region flow methods

    /// <summary>
    /// With the prepare window, the presenter drives the next step: Next goes to battlePrepared,
    /// auto-battle to autoBattle, close to onPrepareClosed; without it the flow goes straight to
    /// battlePrepared.
    /// </summary>
    protected void showPrepareScreen()
    {
        if (_parameters.isPrepareWindowAvailable)
        {
            _preparePresenter = IoCHelper.instantiate<BattlePreparePresenter>();
            _preparePresenter.init(previewEnemies, getBattlePrice(), _isAutoBattleActive, isAutobattleEnabled, _autoBattlePrice, _modifier, _enemyBuffs);
            _preparePresenter.onNext += battlePrepared;
            _preparePresenter.onAutoBattle += autoBattle;
            _preparePresenter.onClose += onPrepareClosed;
            
            _globalBuffer.setDataOfType(GlobalBufferType.LastEnemyParty, previewEnemies);
            
            // The OR-assignment can only turn modality on, never clear a modal state the window
            // already has.
            _guiManager.currentWindow.isModal |= _parameters.isOpenDialogsModal;
        }
        else
        {
            battlePrepared();
        }
    }

    /// <summary>
    /// Builds the model and controller for one fight; called with a real screen from startBattle
    /// and with null from onPrepareClosed, where the controller only sends stats.
    /// </summary>
    protected virtual IBattleController initBattle(IBattleScreen screen)
    {
        BattleSettings settings = new BattleSettings()
        {
            arenaName = arenaName,
            attackProbability = _attackProbability,
            isUseTactics = isUseTactic(),
            isUseFatality = isUseFatality(),
            canSurrend = canSurrend()
        };

        IBattleModel battleModel = IoCHelper.instantiate<BattleModel>();
        IBattleGenerator battleGenerator = IoCHelper.instantiate<BattleGenerator>();
        IBattleController battleController = IoCHelper.instantiate<BattleController>();

        Dictionary<string, float> playerBuffs = new Dictionary<string, float>();
        List<string> buffs = TheGame.ioc.getClass<ITechTreeModel>().getCurrentBuffs();
        // Collects every tech tree buff that is not locked, keyed by buff type, with the value of
        // the player's current level; for levels [0.05, 0.1, 0.15] and current_lvl 1 the entry
        // gets 0.1.
        for (int i = 0; i < buffs.Count; i++)
        {
            TechTreeBuffWrapper buff = TheGame.ioc.getClass<ITechTreeModel>().getBuff(buffs[i]);
            if (buff.playerBuffData.status == TechTreeBuffStatus.locked)
            {
                continue;
            }
            playerBuffs.Add(buff.buffData.type, buff.buffData.levels[buff.playerBuffData.current_lvl]);
        }

        battleModel.init(_parameters, settings, battleGenerator, _battleResult, _isAutoBattle, _modifier, playerBuffs, _enemyBuffs, getPlayerHeroes(), _enemies.ToArray());
        battleController.init(_parameters, battleModel, screen, settings, battleType, _battleResult);
        battleController.onBattleEnd += battleEnd;

        // sendStat removes itself when it runs, so each initBattle adds one pending stat send for
        // the next onBattleEndReceived.
        onBattleEndReceived += sendStat;

        battleController.onShowEndDialog += showBattleEndDialog;
        
        // Stat groups are cleared before the subclass registers its fields, so only this battle's
        // fields are present.
        removeStatData();
        initStatData();
        
        return battleController;
    }

    protected virtual void startBattle(BattleScreen screen)
    {
        // Device sleep stays off for the whole fight; battleEnd turns it back on.
        PhoneUtility.canSleep = false;
        IBattleController battle = initBattle(screen);
        battle.sendStat(new BattleResult(), true);
        battle.startBattle();
    }

    protected void battleEnd()
    {
        PhoneUtility.canSleep = true;
        onBattleEnd();
        _eventDispatcher.executeEvent("battle_complete", _battleResult.isWin);
    }

    private void sendStat()
    {
        onBattleEndReceived -= sendStat;
        if(BattleController.instance != null)
        {
            BattleController.instance.sendStat(_battleResult, false);
        }
    }

    /// <summary>
    /// The first call that finds the server result present shows the dialog; until then the inner
    /// method waits on onBattleEndReceived.
    /// </summary>
    private void showBattleEndDialog()
    {
        if (_battleEndShowed)
        {
            return;
        }

        if(_battleResult.resultDataReceived)
        {
            showBattleEndDialogInner();
            return;
        }
        
        // Removing before adding keeps at most one subscription when the controller asks again
        // before the reply arrives.
        onBattleEndReceived -= showBattleEndDialogInner;
        onBattleEndReceived += showBattleEndDialogInner;
    }

    protected virtual void showBattleEndDialogInner()
    {
        _battleEndShowed = true;
    }

    /// <summary>
    /// Marks the battle as automatic before battlePrepared so initBattle and canSurrend see it.
    /// </summary>
    protected virtual void autoBattle(bool isDebug)
    {
        _isAutoBattle = true;
        _isAutoBattleDebug = isDebug;
        battlePrepared();
    }

    /// <summary>
    /// Every field is read under battle.&lt;currentBattleId&gt; of the answer, so the server's
    /// current battle id must match that answer when the callback runs.
    /// </summary>
    protected void requestBattle(SMBattlePreviewParams parameters, Action<Dictionary<string, object>> onDone, Action<string> onError = null)
    {
        _battleServer.requestBattle(serverBattleType, parameters, serverAnswer =>
		{
		    _enemies = getEnemyHeroes(serverAnswer);
		    // The cast needs autobattle_enable to be present and boolean in the answer.
		    _isAutoBattleActive = (bool)ObjectUtils.firstByPath(serverAnswer, $"battle.{_battleServer.currentBattleId}.autobattle_enable");
            
            RecompenseParser parser = new RecompenseParser();
            _autoBattlePrice = parser.parse(ObjectUtils.firstByPath(serverAnswer, $"battle.{_battleServer.currentBattleId}.autobattle_price")) as RecompenseHelper;
		    
		    Dictionary<string, object> buffs = ObjectUtils.firstByPath(serverAnswer, $"battle.{_battleServer.currentBattleId}.buffs") as Dictionary<string, object>;
		    if (buffs != null)
		    {
		        foreach (KeyValuePair<string, object> buff in buffs)
		        {
		            _enemyBuffs.Add(buff.Key, float.Parse(buff.Value.ToString()));
		        }
		    }
		    
		    List<object> modifiers = ObjectUtils.firstByPath<List<object>>(serverAnswer, $"battle.{_battleServer.currentBattleId}.modifiers");
		    // Only the first modifier is kept; a missing or empty list gives an empty string.
		    _modifier = modifiers != null && modifiers.Count > 0 ? modifiers[0] as String : String.Empty;
		    if (onDone != null)
		    {
		        onDone(serverAnswer);
		    }
		}, onError);
    }

    protected virtual GOHero[] getPlayerHeroes()
    {
        List<GOHero> playerHeroesList = new List<GOHero>();
        List<PlayerHero> playerHeroes = _gameModel.player.heroes.teamHeroes;
        for (int i = 0; i < playerHeroes.Count; i++)
        {
            PlayerHero ph = playerHeroes[i];
            GOHero hero = _heroFactory.getHero(ph.id, ph);
            hero.Side = HeroSide.Player;
            playerHeroesList.Add(hero);
        }
        return playerHeroesList.ToArray();
    }

    /// <summary>
    /// A flat enemy list gives one pack and takes priority over enemy_set, where each inner list
    /// becomes its own pack; if both are missing or empty the error is logged and an empty list
    /// returned.
    /// </summary>
    protected List<HeroesPack> getEnemyHeroes(Dictionary<string, object> serverAnswer)
    {
        List<object> enemies = ObjectUtils.firstByPath(serverAnswer, $"battle.{_battleServer.currentBattleId}.enemy") as List<object>;
        List<object> enemySet = ObjectUtils.firstByPath(serverAnswer, $"battle.{_battleServer.currentBattleId}.enemy_set") as List<object>;
        if (enemies != null && enemies.Count > 0)
        {
            return getEnemies(enemies);
        }
        if (enemySet != null && enemySet.Count > 0)
        {
            return getEnemiesPack(enemySet);
        }

        _log.LogError(LogTag, "Received enemies is null or empty!");
        return new List<HeroesPack>();
    }

    private GOHero[] getHeroes(List<object> heroes)
    {
        GOHero[] enemies = new GOHero[heroes.Count];
        for (int i = 0; i < heroes.Count; i++)
        {
            Dictionary<string, object> heroDictionary = heroes[i] as Dictionary<string, object>;
            GOMissionHero goMissionHero = heroDictionary.asObject<GOMissionHero>();
            enemies[i] = _heroFactory.getHero(goMissionHero.id, goMissionHero);
            enemies[i].Side = HeroSide.Enemy;
        }
        return enemies;
    }

    private List<HeroesPack> getEnemies(List<object> heroes)
    {
        return new List<HeroesPack>()
        {
            new HeroesPack
            {
                heroes = getHeroes(heroes)
            }
        };
    }

    private List<HeroesPack> getEnemiesPack(List<object> packs)
    {
        List<HeroesPack> enemiesPacks = new List<HeroesPack>();
        for (int i = 0; i < packs.Count; i++)
        {
            enemiesPacks.Add(new HeroesPack()
            {
                heroes = getHeroes(packs[i] as List<object>)
            });
        }
        return enemiesPacks;
    }

    /// <summary>
    /// Each id must be a key of the player's by_id map, since the indexer throws on a missing key;
    /// copies keep the list independent from the model.
    /// </summary>
    protected List<PlayerHero> heroesCopy(List<string> heroIds)
    {
        Dictionary<string, PlayerHero> teamById = _gameModel.player.heroes.by_id;
        List<PlayerHero> heroes = new List<PlayerHero>();
        foreach (string id in heroIds)
        {
            heroes.Add(teamById[id].copy());
        }
        return heroes;
    }

    /// <summary>
    /// Closing the prepare window still builds a controller without a screen to send stats, then
    /// drops the cached enemy party and may leave the battle screen.
    /// </summary>
    protected virtual void onPrepareClosed()
    {
        IBattleController battle = initBattle(null);
        battle.sendStat(new BattleResult(), false);
        _globalBuffer.removeFromBuffer(GlobalBufferType.LastEnemyParty);
        dialogClosed();
    }

    /// <summary>
    /// Goes back only from a BattleScreen and only when a screen remains below it.
    /// </summary>
    protected virtual void dialogClosed()
    {
        if (_parameters.isReturnOnPreviousScreen && _guiManager.currentScreen is BattleScreen && _guiManager.screenStackSize > 1)
        {
            _guiManager.openPreviousScreen();
            shutdown();
        }
    }
    #endregion


    protected virtual void battleServerPrepared(Dictionary<string, object> message)
    {
        // Takes fresh copies of the heroes recorded in heroesBeforeBattle by id, now that the
        // server has confirmed the start.
        _battleResult.heroesAfterBattle = heroesCopy(_battleResult.heroesBeforeBattle.ConvertAll(hero => hero.id));

        _attackProbability = currentAttackProbability;
        // A subclass value of 0 falls back to the server's probability_attack; only an int is
        // accepted, so for subclass 0 and server 60 the battle uses 60, while any other type
        // leaves 0.
        if (_attackProbability == 0 && message != null && message.Count > 0)
        {
            object attackProbability = getAttackProbabilityFromCommand(message);
            if (attackProbability is int)
            {
                _attackProbability = (int)attackProbability;
            }
        }
        
        // The screen opens on the resolved arena and calls startBattle once it is ready.
        _guiManager.openScreen<BattleScreen>(arenaName, startBattle);
    }

    protected virtual object getAttackProbabilityFromCommand(Dictionary<string, object> message)
    {
        return ObjectUtils.firstByPath(message, $"battle.{_battleServer.currentBattleId}.probability_attack");
    }

    /// <summary>
    /// Hook for subclasses to register stat fields; called from initBattle after the groups are
    /// cleared.
    /// </summary>
    protected virtual void initStatData()
    {
        
    }
    
    protected void removeStatData()
    {
        _statDataAggregator.removeGroup(StatFieldsName.FieldGroups.BattlePvE);
        _statDataAggregator.removeGroup(StatFieldsName.FieldGroups.BattlePvP);
        _statDataAggregator.removeGroup(StatFieldsName.FieldGroups.BattlePvPBuiding);
        _statDataAggregator.removeGroup(StatFieldsName.FieldGroups.BattlePvPShip);
        _statDataAggregator.removeGroup(StatFieldsName.FieldGroups.BattleClanWar);
        
        _statDataAggregator.removeGroup(StatFieldsName.FieldGroups.BattleHeroStamina);
    }
}
