/*
 * Runs a cutscene-driven battle by joining the battle model (turn generation, heroes, rage,
 * tactics, QTE results) to the battle screen and to a SequenceController that plays cutscene
 * shots. init stores settings and, when a view is supplied, builds the sequence controller, wires
 * its callbacks and loads the sequence set. startBattle then subscribes to view events and to
 * static events raised by cutscene components, starts the first segment and preloads the intro
 * sequences. Each finished sequence calls back into playNextSequence, which asks the current
 * battle state for the next state and step, picks a matching cutscene and hands it on through
 * onPlayNextSequence. Gesture results travel back through gestureComplete into the model, which
 * generates the next step, and the counters gathered along the way feed battleFinished and
 * sendStat. shutdown removes the subscriptions and clears the static instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GameGUI;
using GameGUI.Animations;
using Data.Battle;
using Data.GameObjects;
using Game.Sequences;
using Game.Battle.Generator;
using System.Runtime.CompilerServices;
using CinemaDirector;
using Data;
using Core;
using StringInject;
using Game.Quest;

namespace Game.Battle
{
    public class BattleController : IBattleController 
    {
        /// <summary>
        /// Set by the constructor and cleared in shutdownModel, so instance is null before
        /// construction and after shutdown, and a newer controller replaces an older one.
        /// </summary>
        private static BattleController _instance;
        public static BattleController instance {get {return _instance; } }

        /// <summary>
        /// Static, so subscribers outlive any one controller; startBattle raises it before anything
        /// else, so listeners can rely on isBattleReady already being true.
        /// </summary>
        public static event System.Action onBattleReady;
        public event System.Action<GOHero[]> onHeroesCreate;
        public event System.Action<CutsceneSequence> onPlayNextSequence;
        public event System.Action<string> onShowGesture;
        public event System.Action<float> onGestureComplete;
        public event System.Action onBattleEnd;
        public event System.Action onShowEndDialog;

        private event System.Action<BattleType> _onBattleIsStarted;
        /// <summary>
        /// Listeners that subscribe after the fight has started (once startBattle or
        /// generateAutoBattle has set _startBattleTime) are invoked at once with the current battle
        /// type and are not stored. Earlier listeners are queued and fired once, at the end of
        /// startBattle's setup.
        /// </summary>
        public  event System.Action<BattleType> onBattleIsStarted {
            add {
                if( fightStarted )
                    value(_battleType);
                else
                    _onBattleIsStarted += value;
            }
            remove {
                _onBattleIsStarted -= value;
            }
        }
        public event System.Action onFreeAttack;
        public event System.Action<bool> onFreeAttackQTEComplete;
        public event System.Action<bool> onSelector;
        public event System.Action onTacticsShowed;
        public event System.Action onTacticSelected;
        public event System.Func<string[]> onTacticSet;

        public event System.Action<int> onPlayerRageChanged;

        private const string SequenceFolderPath = "BattleScenes/{0}";
        private const string DefaultSequenceFolder = "Sequences";
        private const string SequenceIndexFileName = "index.txt";
        private const string LogTag = "BattleController";
        private const string SFXBattle = "SFXBattle";
        private const string SFXBattle2D = "SFXBattle_2D";
        private const float FaderBlinkTime = 0.5f;
        /// <summary>
        /// Number of copies of a chosen sequence pushed into _oldSequences. Each later selection
        /// that finds the sequence among its candidates removes one copy and drops it, so a
        /// replayed cutscene is held back for the next two selections that include it, as long as
        /// other candidates remain.
        /// </summary>
        private const float OldSequenceQueueDepth = 2;

        private readonly ILog _log;
        private readonly IGUIManager _guiManager;
        private readonly IGUIAnimation _guiAnimation;
        private readonly IGameModel _gameModel;
        private readonly IScheduler _scheduler;
        private readonly IParticlePlayer _particlePlayer;
        private readonly Platform.IResourceManager _resourceManager;
        private readonly Platform.IPlatformStuff _platform;
        private readonly IGameEffects _gameEffects;
        private readonly Data.ILocalization _localization;
        private readonly IStorage _storage;
        private readonly Stat.IStat _stat;
        public string currentArena {get; private set;}

        private Game.Sequences.ISequenceLoader _sequenceLoader;

        private IBattleModel _battleModel;
        private IBattleScreen _battleView;

        private Core.IEventDispatcher _eventDispatcher;

        private BattleScreen _battleScreen;
        public BattleType battleType { get { return _battleType; } }
        /// <summary>
        /// Reads through to the model, so it is valid only after init has set _battleModel.
        /// </summary>
        public bool isAutoBattle { get { return _battleModel.isAutoBattle;  } }

        private SequenceManager _sequenceManager;
        private SequenceController _sequenceController;
        private BattleStep _battleStep;
        private CutsceneSequence _sequence;
        private HeroesManager _heroesManager;
        private BattleSettings _battleSettings;
        private BattleFlowParameters _battleFlowParameters;

        private BattleDifficultyResult _difficulty;

        /// <summary>
        /// Seeded in the constructor from the current millisecond; shared by sequence picking and
        /// the auto-battle selector target.
        /// </summary>
        private RandomWithChance _rnd;

        private Dictionary<BattleStateType, IBattleState> _states;
        private IBattleState _battleState;
        private ISpecialGesture _gesture;
        /// <summary>
        /// Score of the last completed gesture in the current sequence, or null if none has
        /// completed yet. playNextSequence and showGesture reset it. A value above 0 counts as
        /// success in getNextSocketId, prepareShot and showDamage.
        /// </summary>
        private float? _gestureResult = null;
        private object _gestureData = null;

        /// <summary>
        /// These two flags are set by getNextSocketId when it stops a sequence early, read by the
        /// next playNextSequence to force the Dodge or Action state, and cleared at the end of that
        /// call.
        /// </summary>
        private bool _freeAttackDodge;
        private bool _fatality;
        /// <summary>
        /// Reset at each new sequence so that showDamage updates health only once per sequence,
        /// however many damage events the cutscene fires.
        /// </summary>
        private bool _damageShowed;
        /// <summary>
        /// Set by playNextSequence and cleared by skipCutscene; the unletterbox callback checks it
        /// so a skip does not stop a sequence that has started in the meantime.
        /// </summary>
        private bool _isNewSequence;

        /// <summary>
        /// Counts consecutive prepared shots whose current step is a free attack or free defend;
        /// the free-attack label appears on the second such shot, and any other shot resets the
        /// count.
        /// </summary>
        private int _freeAttackShotId;

        /// <summary>
        /// Makes battleFinished fill the result and raise onBattleEnd at most once; showEndDialog
        /// also waits for it.
        /// </summary>
        private bool _isBattleEndSended;
        private BattleType _battleType;
        private BattleResult _battleResult;
        public bool isBattleReady {get; private set;}

        private bool fightStarted { get { return _startBattleTime.HasValue; } }

        private bool _isSurrender = false;
        /// <summary>
        /// Counters for the statistics event: QTEs with score at least 0.5, successful free-attack
        /// QTEs, target-select gestures shown, and targets chosen.
        /// </summary>
        private int _qteDone;
        private int _qteFreeAttackDone;
        private int _qteSelectedShowed;
        private int _qteSelectedDone;
        private DateTime? _startBattleTime = null;
        private string _arena;

        /// <summary>
        /// Holds repeated entries of recently played sequences; see OldSequenceQueueDepth for how
        /// entries are added and consumed.
        /// </summary>
        private List<CutsceneSequence> _oldSequences = new List<CutsceneSequence>();

        private Generator.HeroTurnMeta[] _previousTurnOrder = new Generator.HeroTurnMeta[0];

        /// <summary>
        /// Indexed by tactic id plus one, so ids from -1 to 2 fit in the four slots; sendStat
        /// reports them as player_tactic_0_count to player_tactic_3_count.
        /// </summary>
        private int[] _playerTacticsSelected = new int[4];

        /// <summary>
        /// Per-gesture list of scores keyed by the gesture RectTransform name; sendStat turns each
        /// list into a completion percentage and a shown count.
        /// </summary>
        private Dictionary<string, List<float>> _qteComplete = new Dictionary<string, List<float>>();

        /// <summary>
        /// Ability activations per player hero, indexed by the hero's position among player-side
        /// heroes (see activateAbilityStat); three slots.
        /// </summary>
        private int[] _heroesAbilityCount = new int[3];

        public BattleController(ILog log, IStorage storage, Platform.IResourceManager resourceManager, IGUIManager guiManager, 
            IGUIAnimation guiAnimation, IGameModel gameModel, IScheduler scheduler, IParticlePlayer particlePlayer, 
            Platform.IPlatformStuff platform, IGameEffects gameEffects, Data.ILocalization localization, 
            Stat.IStat stat, Core.IEventDispatcher eventDispatcher)
        {
            this._log = log;
            this._guiManager = guiManager;
            this._guiAnimation = guiAnimation;
            this._gameModel = gameModel;
            this._scheduler = scheduler;
            this._particlePlayer = particlePlayer;
            this._resourceManager = resourceManager;
            this._platform = platform;
            this._gameEffects = gameEffects;
            this._localization = localization;
            this._storage = storage;
            this._stat = stat;
            this._eventDispatcher = eventDispatcher;

            this._rnd = new RandomWithChance( System.DateTime.Now.Millisecond );
            _instance = this;
        }

        /// <summary>
        /// Order matters: the model goes first because the states and initView read it. A null view
        /// skips all visual setup, which is the path generateAutoBattle uses, but the generator's
        /// attack probability and fatality setting are applied either way.
        /// </summary>
        public void init(BattleFlowParameters battleFlowParameters, IBattleModel battleModel, IBattleScreen battleView, BattleSettings battleSettings, BattleType battleType, BattleResult battleResult)
        {
            _battleSettings = battleSettings;
            _battleFlowParameters = battleFlowParameters;
            initModel(battleModel);

            _battleType = battleType;
            if(battleView != null)
            {
                // Holds the full arena name for the moment; initView replaces it with the part
                // before the first underscore.
                currentArena = battleSettings.arenaName;
                initView(battleView, battleSettings.arenaName);
                changeSequenceSet(DefaultSequenceFolder);
            }
            _battleModel.battleGenerator.setAttackProbability(battleSettings.attackProbability);
            _battleModel.battleGenerator.setFatality(battleSettings.isUseFatality);

            _battleResult = battleResult;
        }

        /// <summary>
        /// Creates one state object per BattleStateType, each sharing the model and this
        /// controller. playNextSequence looks states up by type, so a type missing from this table
        /// would make that lookup throw KeyNotFoundException.
        /// </summary>
        private void initModel(IBattleModel battleModel)
        {
            _battleModel = battleModel;
            _states = new Dictionary<BattleStateType, IBattleState>()
            {
                { BattleStateType.AlliesPresent, new AlliesPresentBattleState(_log, _battleModel, this) },
                { BattleStateType.Action, new ActionBattleState(_log, _battleModel, this) },
                { BattleStateType.Dodge, new DodgeBattleState(_log, _battleModel, this) },
                { BattleStateType.Selector, new SelectorBattleState(_log, _battleModel, this) },
                { BattleStateType.Neutral, new NeutralBattleState(_log, _battleModel, this) },
                { BattleStateType.End, new EndBattleState(_log, _battleModel, this) },
                { BattleStateType.EndLoop, new EndBattleStateLoop(_log, _battleModel, this) },
                { BattleStateType.PhaseEnd, new PhaseEndBattleState(_log, _battleModel, this) }
            };
        }

        private void initView(IBattleScreen battleView, string arenaName)
        {
            _battleView = battleView;
            // The cast needs the view to be the concrete BattleScreen; the initiative panel,
            // fader, speed and surrender hooks are reached through this typed reference.
            _battleScreen = (BattleScreen)_battleView;

            _battleView.init(_scheduler, _resourceManager, _guiAnimation, _particlePlayer, _platform, _gameEffects);
            _sequenceLoader = _battleView.sequenceLoader;

            // The sequence controller exists only when a view exists, so every sequence and shot
            // callback below depends on initView having run.
            _sequenceController = new SequenceController(_log, _sequenceLoader, _rnd);

            #region slowmo
            // The playback timescale rises with the total victory count: start plus step times
            // victories, clamped between start and end. For example, with start 1.0, step 0.01 and
            // end 1.5, 30 victories give 1.3 and 80 victories would give 1.8, clamped to 1.5.
            IBattleParameters parameters = _battleModel.battleParameters;

            float victoryCounter = 0;
            // When a counter is missing, TryGetValue leaves the out value at 0, so an absent
            // counter adds nothing to the sum.
            _gameModel.player.counters.TryGetValue(CountersHelper.CounterType.pve_battle_victory.ToString(), out victoryCounter);

            float victoryCounterPvPTower = 0;
            _gameModel.player.counters.TryGetValue(CountersHelper.CounterType.pvp_building_battle_victory.ToString(), out victoryCounterPvPTower);

			float victoryCounterPvPShip = 0;
			_gameModel.player.counters.TryGetValue(CountersHelper.CounterType.pvp_ship_battle_victory.ToString(), out victoryCounterPvPShip);

            float victoryCounterPvPTournament = 0;
            _gameModel.player.counters.TryGetValue(CountersHelper.CounterType.pvp_tournament_battle_victory.ToString(), out victoryCounterPvPTournament);

			// The four float counters are summed and then truncated toward zero; the Max below
			// keeps a negative total from lowering the timescale under the start value.
			int victoryCounterCommon = (int)(victoryCounter + victoryCounterPvPTower + victoryCounterPvPShip + victoryCounterPvPTournament);

            victoryCounterCommon = Mathf.Max(victoryCounterCommon, 0);
            _sequenceController.init(false, Mathf.Clamp(parameters.parameters.startBattleTimescale + parameters.parameters.battleTimescaleStep*victoryCounterCommon, parameters.parameters.startBattleTimescale, parameters.parameters.endBattleTimescale));
            #endregion

            _heroesManager = _battleView.heroesManager;

            // Destroying the screen triggers a full shutdown, so the controller does not outlive
            // its view.
            _battleView.onDestroy += screenDestroy;

            // These wires close the playback loop: onPlayNextSequence starts a sequence in the
            // controller, and its onSequenceEnd calls playNextSequence, which picks and raises the
            // next one. The remaining callbacks let the controller ask this class for heroes,
            // branch sockets and shot choices.
            onPlayNextSequence += _sequenceController.playSequence;
            _sequenceController.onSequenceEnd += playNextSequence;
            _sequenceController.onPrepareShot += prepareShot;
            _sequenceController.onShotEnd += shotEnd;
            _sequenceController.onGetNextSocketId += getNextSocketId;
            _sequenceController.onGetNextShot += getNextShot;
            _sequenceController.onLastShot += lastShot;

            string[] modifications = new string[0];
            // A name such as "arenaA_m1_m2" becomes the arena "arenaA" with modifications ["m1",
            // "m2"]; a name with no underscore passes no modifications.
            if(arenaName.Contains("_"))
            {
                int modificationIndex = arenaName.IndexOf('_');
                modifications = arenaName.Substring(modificationIndex+1).Split('_');
                arenaName = arenaName.Substring(0, modificationIndex);
            }
            currentArena = arenaName;
            _battleView.setArena(arenaName, modifications);

            _battleView.setModification(_battleModel.modifier);
            _battleView.setAutobattleButtonsActive(_battleModel.isAutoBattle);
            _battleView.setCanShowSurrenderButton(_battleSettings.canSurrend);
        }

        /// <summary>
        /// Subscriptions made when the fight starts. Several of these are static events on cutscene
        /// components (ShowGestureGlobal, HeroDamage, CameraShake and others), so they hold a
        /// reference to this controller until unsubscribeViewEvent removes them.
        /// </summary>
        private void initViewBattle()
        {
            _battleModel.battleGenerator.onCreateSpecialTurn += setPortraitAsSpecial;
            _battleModel.battleGenerator.onCreateSpecialTurn += activateAbilityStat;
            _battleModel.battleGenerator.onAdditionalDamage  += showPoisonDamage;
            _battleModel.battleGenerator.onHeroesOrderChange += heroesOrderChange;
            _battleModel.battleGenerator.onRageChanged       += rageChanged;
			onHeroesCreate += _battleView.heroesManager.createHeroes;

            _battleView.onUseAbility        += _battleModel.useAbility;
            _battleView.onUnletterboxing    += skipCutscene;

            _battleView.gestureManager.onGestureComplete    += gestureComplete;
            _battleView.gestureManager.onGestureData        += gestureData;

            _battleView.onTacticSelected += tacticsSelected;

            _battleScreen.onChangeSpeed += onChangeSpeed;
            _battleScreen.onAutobattleSkip += onAutobattleSkip;
            _battleScreen.onBattleStart += showIntroModifier;
            _battleScreen.onSurrender += surrender;

            ShowGestureGlobal.onShowGesture += showGesture;
            ShowGestureGlobal.onHideGesture += hideGesture;

            HeroDamage.onHeroDamaged += showDamage;
            HeroDamage.onHeroDamaged += _battleScreen.initiativePanel.updatePortraitsPositions;

            HeroChangeWeapon.onChangeWeapon       += heroChangeWeapon;
            ChangeWeaponVisible.onChangeWeaponVisible += changeWeaponVisible;

            ShowTactics.onShowTactics           += showTactics;
            ShowTactics.onHideTactics           += _battleView.tacticsTimeout;
            ShowCurrentTactic.onShowCurrentTactic += showCurrentTactic;

            CameraShake.onCheckCrit += isCritShot;
            PlayAnimationEvent.onCheckEnabled += checkAnimOnEnabled;
            PlayAudio.onGetHeroSoundGroups += getHeroSoundGroup;

            ActivateParticle.onPlayParticle += playParticle;
        }

        /// <summary>
        /// Removes event links first, then unloads audio groups (computed from the heroes manager
        /// at this point), then shuts down the sequence controller, the view and finally the model.
        /// PlayAudio.onGetHeroSoundGroups is removed here because unsubscribeViewEvent does not
        /// cover it.
        /// </summary>
        public void shutdown()
        {
            unsubscribeViewEvent();
            PlayAudio.onGetHeroSoundGroups -= getHeroSoundGroup;

            unloadSoundGroups();
            _sequenceController.shutdown();
            _battleView.shutdown();
            shutdownModel();
        }

        /// <summary>
        /// Mirrors the subscriptions from initView and initViewBattle, and also drops
        /// showEndDialog, which playNextSequence may attach to onUnletterboxing at the end of a
        /// battle. Removing a handler that was never added has no effect on a C# event.
        /// </summary>
        private void unsubscribeViewEvent()
        {
            _battleModel.battleGenerator.onCreateSpecialTurn -= setPortraitAsSpecial;
            _battleModel.battleGenerator.onCreateSpecialTurn -= activateAbilityStat;
            _battleModel.battleGenerator.onAdditionalDamage  -= showPoisonDamage;
            _battleModel.battleGenerator.onHeroesOrderChange -= heroesOrderChange;
            _battleModel.battleGenerator.onRageChanged       -= rageChanged;

            onPlayNextSequence -= _sequenceController.playSequence;
            _sequenceController.onSequenceEnd -= playNextSequence;
            _sequenceController.onPrepareShot -= prepareShot;
            _sequenceController.onShotEnd -= shotEnd;
            _sequenceController.onGetNextSocketId -= getNextSocketId;
            _sequenceController.onGetNextShot -= getNextShot;
            _sequenceController.onLastShot -= lastShot;

            onHeroesCreate -= _battleView.heroesManager.createHeroes;

            _battleView.onUseAbility        -= _battleModel.useAbility;
            _battleView.onUnletterboxing    -= skipCutscene;
            _battleView.onUnletterboxing    -= showEndDialog;

            _battleView.gestureManager.onGestureComplete    -= gestureComplete;
            _battleView.gestureManager.onGestureData        -= gestureData;

            _battleView.onTacticSelected -= tacticsSelected;

            _battleScreen.onChangeSpeed -= onChangeSpeed;
            _battleScreen.onAutobattleSkip  -= onAutobattleSkip;
            _battleScreen.onBattleStart -= showIntroModifier;
            _battleScreen.onSurrender -= surrender;

            ShowGestureGlobal.onShowGesture -= showGesture;
            ShowGestureGlobal.onHideGesture -= hideGesture;

            HeroDamage.onHeroDamaged -= showDamage;
            HeroDamage.onHeroDamaged -= _battleScreen.initiativePanel.updatePortraitsPositions;

            ActivateParticle.onPlayParticle -= playParticle;

            HeroChangeWeapon.onChangeWeapon -= heroChangeWeapon;
            ChangeWeaponVisible.onChangeWeaponVisible -= changeWeaponVisible;

            ShowTactics.onShowTactics -= showTactics;
            ShowTactics.onHideTactics -= _battleView.tacticsTimeout;
            ShowCurrentTactic.onShowCurrentTactic -= showCurrentTactic;

            CameraShake.onCheckCrit -= isCritShot;
            PlayAnimationEvent.onCheckEnabled -= checkAnimOnEnabled;
        }

        /// <summary>
        /// Public so it can be called without the view path; it clears the states and the static
        /// instance, so the controller cannot drive the battle after this.
        /// </summary>
        public void shutdownModel()
        {
            _battleModel.shutdown();
            _states = null;
            _battleState = null;

            _instance = null;
        }

        #region start
        private void screenDestroy(GUIScreen screen)
        {
            shutdown();
        }

        /// <summary>
        /// Order of steps: raise onBattleReady, fall back to default flow parameters, subscribe to
        /// events, initialize view and model, start the first segment (which plays the first
        /// sequence) and preload intro sequences. _startBattleTime is set only after that, so
        /// listeners that subscribe to onBattleIsStarted during setup are queued and fired here.
        /// </summary>
        public void startBattle()
        {
            isBattleReady = true;
            if(onBattleReady != null)
                onBattleReady();
            
            if(_battleFlowParameters == null)
            {
                _log.Log( LogTag, "battleFlowParameters == null, going for defaults" );
                _battleFlowParameters = new BattleFlowParameters();
            }

            initViewBattle();
            initBattle();
            startNewSegment();
            loadMainSequences();

            _startBattleTime = DateTime.Now;
            if(_onBattleIsStarted != null)
                _onBattleIsStarted(_battleType);
            
            // Music depends on the tutorial flag: battle music once the tutorial is finished,
            // tutorial battle music before.
            if (_gameModel.getGlobalFlag(GlobalFlags.tutorial_finished))
            {
                AudioHelper.fireAudioEvent("SetBattleMusic", AudioHelper.AudioEventType.MusicEvent);
            }
            else
            {
                AudioHelper.fireAudioEvent("SetTutorialBattleMusic", AudioHelper.AudioEventType.MusicEvent);
            }
        }

        /// <summary>
        /// Runs a whole battle without any cutscenes: the model generates every step at once, then
        /// the result is recorded and the end dialog requested. Both of those depend on onBattleEnd
        /// having a subscriber, because battleFinished sets _isBattleEndSended only then.
        /// </summary>
        public void generateAutoBattle()
        {
            _startBattleTime = DateTime.Now;
            _battleModel.initBattle();
            _battleModel.generateBattle();
            battleFinished();
            showEndDialog();
        }

        /// <summary>
        /// Starts the view's battle mode, resets the model's battle state and loads hero and shared
        /// SFX audio groups.
        /// </summary>
        public void initBattle()
        {
            _battleView.startBattle();
            _battleModel.initBattle();
            loadSoundGroups();
        }

        /// <summary>
        /// Advances the model to the next segment and rebuilds heroes, portraits and turn order.
        /// Audio groups are unloaded first and reloaded at the end, since the heroes manager may
        /// list different heroes afterwards.
        /// </summary>
        private void startNewSegment()
        {
            unloadSoundGroups();

            _battleState = null;
            _battleStep = null;

            List<int> specialHeroesId = new List<int>();
            var turnOrderData = _battleModel.battleGenerator.getTurnOrder();
            // The first turn-order entry is skipped; from the remaining entries, living player
            // heroes with an Attack entry are remembered and re-activated through
            // activateHeroAbility once the new segment has started. For example, with order [A
            // Attack, B Attack, C Passive], A is skipped and B is kept if it is a living player
            // hero.
            bool isOverrideEnabled = true;
            if (turnOrderData != null)
            {
                foreach (var heroTurnMeta in turnOrderData)
                {
                    if (isOverrideEnabled)
                    {
                        isOverrideEnabled = false;
                    }
                    else
                    {
                        GOHero hero = _battleModel.getHero(heroTurnMeta.heroId);
                        if (hero != null && hero.IsLive && hero.Side == HeroSide.Player && heroTurnMeta.abilityType == AbilityType.Attack)
                        {
                            specialHeroesId.Add(heroTurnMeta.heroId);
                        }
                    }
                }
            }
            _battleModel.startNextBattleSegment();

            if (onHeroesCreate != null)
                onHeroesCreate(_battleModel.getHeroes());

            _battleView.removeAllPortraits();
            var heroes = _battleModel.getHeroes();
            // Only living heroes get a portrait, and the array index is passed as the hero id, so
            // portrait ids match positions in getHeroes.
            for(int i=0; i<heroes.Length; i++)
            {
                if(heroes[i].IsLive)
                    createPortrait(i);
            }

            _battleModel.battleGenerator.initialSortHeroes();
            heroesOrderChange();
            // An attacker id of -1 with no defenders clears any turn highlight before the new
            // segment's first step.
            _battleScreen.initiativePanel.animateNewTurn(-1, new int[0]);
            _battleModel.battleGenerator.addRageToSide(HeroSide.Player, 0);
            if (specialHeroesId.Count > 0)
            {
                for (int i = 0; i < specialHeroesId.Count; i++)
                {
                    _battleModel.battleGenerator.activateHeroAbility(specialHeroesId[i], HeroSide.Player);
                }
            }
            
            loadSoundGroups();

            // Set 1 starts with the normal state choice; later sets start from the PhaseEnd state
            // so the transition between phases plays first.
            if(_battleModel.getCurrentSet() == 1)
                playNextSequence();
            else
                playNextSequence(BattleStateType.PhaseEnd);
        }

        /// <summary>
        /// Loads the sequence list from "BattleScenes/&lt;setName&gt;" using index.txt and replaces
        /// the sequence manager, so selections made afterwards use only the new set; init loads
        /// "Sequences".
        /// </summary>
        public void changeSequenceSet(string setName)
        {
            SequenceImporter importer = new SequenceImporter(_storage, _log, _resourceManager);
            List<CutsceneSequence> sequences = importer.loadSequences(string.Format(SequenceFolderPath, setName), SequenceIndexFileName);
            _sequenceManager = new SequenceManager(_log, sequences);
        }
        #endregion

        #region sequence

        private void playNextSequence()
        {
            playNextSequence(null);
        }

        /// <summary>
        /// Central step of the playback loop, called when a sequence ends, when a selection fails
        /// or is skipped, and with a forced state on surrender, auto-battle skip and new segments.
        /// It picks the next state and step, handles end-of-battle wiring, loads and raises the
        /// next sequence, then refreshes the initiative panel, tactic display and surrender button.
        /// </summary>
        private void playNextSequence(BattleStateType? withState)
        {
            _battleScreen.removeCurrentTactic(false);
            _isNewSequence = true;

            _damageShowed = false;
            _gestureResult = null;

            // A finished segment in an unfinished battle goes to startNewSegment, which calls
            // playNextSequence again itself, so this call returns at once.
            if(_battleModel.isBattleSegmentComplete && !_battleModel.isBattleComplete)
            {
                _log.LogFormat(LogTag, "Start new segment");
                startNewSegment();
                return;
            }

            // State priority: a forced state, then the free-attack dodge flag, then the fatality
            // flag, then the opening state for a fresh segment (AlliesPresent if the start
            // sequence is enabled, otherwise computed from the model), and otherwise whatever the
            // current state says comes next.
            BattleStateType newState;
            if(withState.HasValue)
                newState = withState.Value;
            else if(_freeAttackDodge)
                newState = BattleStateType.Dodge;
            else if(_fatality)
                newState = BattleStateType.Action;
            else if(_battleState == null)
                newState = _battleFlowParameters.isShowStartSequence ? BattleStateType.AlliesPresent : BattleStateHelper.getBattleState(_battleModel);
            else
                newState = _battleState.getNextState();

            // At End with the battle complete, the result is recorded. Without an end sequence the
            // dialog opens at once and nothing more plays; with one, leaving letterbox mode is
            // rewired from skipping the cutscene to opening the end dialog.
            if(newState == BattleStateType.End && _battleModel.isBattleComplete)
            {
                if(_battleFlowParameters.isShowEndSequence)
                    battleFinished();
                else
                {
                    battleFinished();
                    showEndDialog();
                    return;
                }

                _battleView.onUnletterboxing -= skipCutscene;
                _battleView.onUnletterboxing += showEndDialog;
            }

            // Entering EndLoop from any other state opens the end dialog and switches the UI once;
            // later EndLoop passes skip this, and the cutscene player keeps its camera position.
            if(newState == BattleStateType.EndLoop && !(_battleState is EndBattleStateLoop))
            {
                showEndDialog();
                _battleView.toggleUI(BattleInterface.BattleComplete);

                var player = Platform.SceneUtils.objectOfType<CutscenePlayer>();
                if(player != null)
                    player.retainCameraPosition = true;
            }

            _battleState = _states[newState];
            // After a free-attack dodge the model has already produced the step, so it is taken
            // from the model instead of asking the state.
            if(_freeAttackDodge)
                _battleStep = _battleModel.currentStep;
            else
                _battleStep = _battleState.getNextStep();

            // Fatality steps and the End state remove every tutorial tip in the scene through the
            // event dispatcher, iterating from the last tip down.
            if ((null != _battleStep &&_battleStep.ActionType.ToString().Contains(SequenceType.Fatality.ToString())) || newState == BattleStateType.End)
            {
                var tips = Platform.SceneUtils.objectsFromAll<GameGUI.TutorialTip>();
                if (tips != null)
                {
                    for (int i = tips.Length - 1; i >= 0; --i)
                    {
                        _eventDispatcher.executeEvent("tip_remove", tips[i].name);
                    }
                }
            }
            // A free-defend step whose QTE was lost plays no cutscene; the loop moves straight on
            // to the following step.
            if (_battleStep != null && _battleStep.ActionType == SequenceType.FreeDefend && _battleStep.isQTEWin.HasValue && !_battleStep.isQTEWin.Value)
            {
                playNextSequence();
            }
            else
            {
                // A false result means no cutscene matched and prepareNextSequence has already
                // moved on by calling playNextSequence, so this call must stop here to avoid a
                // second playback.
                if (!prepareNextSequence())
                    return;

                _log.LogFormat(LogTag, "Is shooter sequence: {0}", _sequence.isShooting);
                if (_sequence != null && _battleStep != null)
                {
                    if(onPlayNextSequence != null)
                        onPlayNextSequence(_sequence);
                }

                if (newState == BattleStateType.Selector)
                {
                    if (onSelector != null)
                        onSelector(getHatedEnemies().Count > 0);
                }
            }

            if (_battleModel.currentStep != null)
            {
                // The initiative panel highlights the attacker and its defenders; in the selector
                // state the defenders are left out because the target is still to be chosen.
                var attackHero = Array.Find(_battleModel.currentStep.Heroes, hero => hero.Role == HeroRole.Attacker);
                var defenderHeroes = Array.FindAll(_battleModel.currentStep.Heroes, hero => hero.Role == HeroRole.Defender);
                var defenderIds = Array.ConvertAll(defenderHeroes, defender => defender.Id);
                if (_battleState is SelectorBattleState)
                    defenderIds = new int[0];
                _battleView.initiativePanel.animateNewTurn(attackHero.Id, defenderIds);

                if (newState != BattleStateType.Selector)
                {
                    // Special steps show the special's name on the attacker's portrait; otherwise
                    // a passive ability, if the step has one, is shown instead.
                    if (_battleModel.currentStep.ActionType.ToString().Contains(SequenceType.Special.ToString()))
                    {
                        ShowPortraitSpecialName(_battleModel.currentStep.SpecialName);
                    }
                    else if (_battleModel.currentStep.PassiveAbility != null)
                    {
                        ShowPortraitSpecialName(_battleModel.currentStep.PassiveAbility.AbilityName);
                    }

                    if (_battleModel.currentStep.ActionType == SequenceType.Poison ||
                        _battleModel.currentStep.ActionType == SequenceType.PoisonDefend ||
                        _battleModel.currentStep.ActionType == SequenceType.PoisonDeath ||
                        _battleModel.currentStep.ActionType == SequenceType.PoisonDefendDeath)
                    {
                        // Poison and stun labels go on Heroes[0] of the step, while the dodge
                        // label below goes on Heroes[1].
                        _battleView.initiativePanel.showState(_battleModel.currentStep.Heroes[0].Id, _localization.localizedOrKey("battle/action/poisoned/name"), true);
                    }

                    if (_battleModel.currentStep.ActionType == SequenceType.Stun ||
                        _battleModel.currentStep.ActionType == SequenceType.StunDefend)
                    {
                        _battleView.initiativePanel.showState(_battleModel.currentStep.Heroes[0].Id, _localization.localizedOrKey("battle/action/stunned/name"), true);
                    }

                    if (_battleModel.currentStep.ActionType == SequenceType.Dodge ||
                        _battleModel.currentStep.ActionType == SequenceType.DodgeDefend)
                    {
                        _battleView.initiativePanel.showState(_battleModel.currentStep.Heroes[1].Id, _localization.localizedOrKey("battle/action/dodge/name"), false);
                    }
                }

                // With tactics on, the current tactic is shown while a Defend or DefendDeath step
                // plays in the Action state and is removed for every other step.
                if(_battleSettings.isUseTactics)
                {
                    if(_battleModel.currentStep.ActionType == SequenceType.Defend || 
                        _battleModel.currentStep.ActionType == SequenceType.DefendDeath)
                    {
                        if(newState == BattleStateType.Action)
                            _battleView.showCurrentTactic(_battleModel.getCurrentTactic(), false);
                        else
                            _battleView.removeCurrentTactic(false);
                    }
                    else
                        _battleView.removeCurrentTactic(false);
                }

                // In auto-battle, the current tactic is also shown on the player's Hit steps in
                // the Action state.
                if(_battleSettings.isUseTactics && _battleModel.isAutoBattle && _battleModel.currentStep.ActionType == SequenceType.Hit && newState == BattleStateType.Action)
                {
                    if(isPlayerTurn())
                        _battleView.showCurrentTactic(_battleModel.getCurrentTactic(), true);
                }
            }

            if(newState == BattleStateType.Dodge && _battleModel.battleGenerator.modification.isShowOnDodge)
                _battleScreen.showModification();

            _battleScreen.setDefaultBloom();
            // The surrender button is offered only when settings allow it, it is not the player's
            // turn and the battle is still running.
            _battleScreen.setCanShowSurrenderButton(_battleSettings.canSurrend && !isPlayerTurn() && !_battleModel.isBattleComplete);

            // The one-shot flags from getNextSocketId are consumed by this call and cleared here
            // so they affect a single transition.
            _freeAttackDodge = false;
            _fatality = false;
        }

        /// <summary>
        /// Shows the ability name on the portrait of Heroes[0] of the current step. The battle
        /// description is a localized template filled with the ability's fields through
        /// StringInject; if that hero has no ability by this name, the name is shown with an empty
        /// description.
        /// </summary>
        private void ShowPortraitSpecialName(string abilityName)
        {
            var portrait = _battleView.initiativePanel.getPortraitById(_battleModel.currentStep.Heroes[0].Id);
            if(portrait != null)
            {
                string description = string.Empty;
                GOHeroAbility ability = _battleModel.getHero(_battleModel.currentStep.Heroes[0].Id).HeroAbilities.Find(currentAbility => currentAbility.AbilityName == abilityName);
                if(ability != null)
                {
                    description = _localization.localizedOrKey(string.Format("hero/ability/{0}/description_battle", abilityName));
                    description = description.Inject(ability);
                }

                portrait.showSpecialName(_localization.localizedOrKey(string.Format("hero/ability/{0}/name", abilityName)), description);
            }
        }

        /// <summary>
        /// Builds a sequence query from the state, swapping Defend and FreeDefend for their death
        /// variants when the step kills. With no match it logs the step's heroes and action, skips
        /// ahead by calling playNextSequence and returns false.
        /// </summary>
        private bool prepareNextSequence()
        {
            var battleStateQuery = _battleState.getSequenceQuery(_battleStep);
            SequenceQuery query = new SequenceQuery()
            {
                action = battleStateQuery.action != null && battleStateQuery.action == SequenceType.Defend && _battleStep.isDeathType ? SequenceType.DefendDeath :
                    battleStateQuery.action != null && battleStateQuery.action == SequenceType.FreeDefend && _battleStep.isDeathType ? SequenceType.FreeDefendDeath :
                    battleStateQuery.action,
                category = battleStateQuery.category,
                heroes = battleStateQuery.heroes,
                specialName = battleStateQuery.specialName,
                arena = battleStateQuery.arena
            };
            List<CutsceneSequence> sequences = _sequenceManager.selectSequences(query);
            if(sequences.Count == 0)
            {
                string heroesInStep = string.Empty;
                string actionData = "Prepare";
                BattleStep step = _battleModel.currentStep;
                if(step != null)
                {
                    for(int i=0; i<step.Heroes.Length; i++)
                    {
                        GOHero hero = _battleModel.getHero(step.Heroes[i].Id);
                        heroesInStep += string.Format("{0} ({1},{2}); ", hero.HeroName, step.Heroes[i].Role, hero.heroType);
                    }
                    actionData = string.Format("Action data: specialName: {0}, action: {1}, isDeath: {2}, heroes: {3}", step.SpecialName, step.ActionType, step.isDeathType, heroesInStep);
                }

                _log.LogError(LogTag, "Sequence not found! " + actionData);
                playNextSequence();
                return false;
            }

            // The full candidate list is copied so it can be restored if every candidate turns out
            // to be a recent repeat.
            var sequencesCopy = sequences.ToArray();
            var srcCount = sequences.Count;

            // Walks the candidates backwards so RemoveAt keeps the remaining indices valid; each
            // recent repeat removes one of its own copies from _oldSequences.
            for(int i=sequences.Count-1; i>=0; --i)
            {
                var oldIndex = _oldSequences.FindIndex(sequence => sequence == sequences[i]);
                if(oldIndex > -1)
                {
                    _oldSequences.RemoveAt(oldIndex);
                    sequences.RemoveAt(i);
                }
            }

            if(sequences.Count == 0)
                sequences = new List<CutsceneSequence>(sequencesCopy);

            var priorityList = getMostPrioritiesSequences(sequences);
            // Picks uniformly at random among the candidates that share the highest priority.
            _sequence = priorityList[_rnd.Next(priorityList.Count)];

            // Repeat avoidance applies only when more than one sequence matched, so a sole
            // candidate is never queued and plays every time.
            if(srcCount > 1)
            {
                for(int i=0; i<OldSequenceQueueDepth; i++)
                    _oldSequences.Add(_sequence);
            }

            // Skippable cutscenes use letterbox mode; otherwise the battle UI is shown unless the
            // battle is already complete.
            if(_sequence.isSkipable)
                _battleView.toggleUI(BattleInterface.LetterboxMode);
            else if(!_battleModel.isBattleComplete)
                _battleView.toggleUI(BattleInterface.Battle);

            _sequenceLoader.loadSequence(_sequence);
            return true;
        }

        /// <summary>
        /// Sorts the list in place by descending priority, which also reorders the caller's list,
        /// and returns the leading run that shares the top value. For example, priorities [1, 3, 3,
        /// 2] sort to [3, 3, 2, 1] and return the two with priority 3; an empty or null list
        /// returns an empty list.
        /// </summary>
        private List<CutsceneSequence> getMostPrioritiesSequences(List<CutsceneSequence> sequences)
        {
            var priorityList = new List<CutsceneSequence>();
            if(sequences == null || sequences.Count == 0)
                return priorityList;

            sequences.Sort((sequence1, sequence2) => sequence2.priority.CompareTo(sequence1.priority));
            var priority = sequences[0].priority;
            for(int i=0; i<sequences.Count; i++)
            {
                if(sequences[i].priority == priority)
                    priorityList.Add(sequences[i]);
                else
                    break;
            }

            return priorityList;
        }

        /// <summary>
        /// Assigns battle heroes to the shot's named rig slots and prepares gesture, slowmo and
        /// cutscene type. Shot heroes are sorted by internal name with ordinal comparison so
        /// assignment order does not depend on culture, and the step-hero and hero lists are copies
        /// that getHeroByRole consumes so no battle hero fills two slots.
        /// </summary>
        private void prepareShot(SequenceShotBase currentShot)
        {
            List<BattleStepHero> currentHeroes = _battleModel.currentStep != null && _battleModel.currentStep.Heroes != null ? new List<BattleStepHero>(_battleModel.currentStep.Heroes) : null;
            List<SequenceShotHero> heroes = currentShot.heroes;
            heroes.Sort((shotHero1, shotHero2) => String.Compare(shotHero1.internalHeroName, shotHero2.internalHeroName, StringComparison.Ordinal));
            List<BattleStepHero> stepHeroes = new List<BattleStepHero>(_battleStep.Heroes);
            bool isFreeAttackCutscene =(_battleModel.currentStep != null && (_battleModel.currentStep.ActionType == SequenceType.FreeAttack || _battleModel.currentStep.ActionType == SequenceType.FreeDefend) ) ;
            bool isSpecialCutscene = (_battleModel.currentStep != null && _battleModel.currentStep.ActionType.ToString().Contains(SequenceType.Special.ToString()));
            HeroSide side = (_battleStep.Heroes.Length > 0 ? _battleStep.Heroes[0].Side : HeroSide.Enemy);
            List<GOHero> heroDatas = new List<GOHero>(_battleModel.getHeroes());
            for(int i=0; i<heroes.Count; i++)
            {
                var shotHero = heroes[i];
                var heroId = getHeroByRole(shotHero, stepHeroes, heroDatas, currentHeroes, currentShot.setDeadHeroes);
                if(heroId == -1)
                    continue;

                var rigHero = _heroesManager.getHero(heroId);
                _heroesManager.setWeapons(rigHero, _battleModel.getHero(heroId).Weapon);
                _sequenceController.prepareHero(rigHero,shotHero.internalHeroName);
            }

            _sequenceController.prepareGesture(((SequenceShot)currentShot).isQTEScene);
            // Slowmo takes whether the step's first hero is on the player side, and is enabled for
            // free-attack or special cutscenes unless the shot is itself a QTE scene.
            _sequenceController.prepareSlowmo(side == HeroSide.Player, (isFreeAttackCutscene || isSpecialCutscene) && !((SequenceShot)currentShot).isQTEScene);

            if (_battleModel.currentStep != null)
            {
                // The cutscene type depends on whether a gesture has already succeeded in this
                // sequence.
                _sequenceController.prepareShotWithType(_battleModel.currentStep.getCutsceneType(_gestureResult.HasValue && _gestureResult.Value > 0));
            }

            if(_battleModel.currentStep != null)
            {
                if(!(_battleState is SelectorBattleState) && (_battleModel.currentStep.ActionType == SequenceType.FreeAttack || _battleModel.currentStep.ActionType == SequenceType.FreeDefend))
                {
                    _freeAttackShotId++;
                    if(_freeAttackShotId == 2)
                        _battleView.initiativePanel.showState(_battleModel.currentStep.Heroes[0].Id, _localization.localizedOrKey("battle/action/freeattack/name"), false);
                }
                else
                    _freeAttackShotId = 0;
            }
        }

        /// <summary>
        /// Lets an animation event skip heroes that have died: when turnOffOnDeath is set, the hero
        /// at the position is enabled only if it is alive. A position with no hero, or
        /// turnOffOnDeath off, enables the animation; a rig hero with no battle data disables it.
        /// </summary>
        private bool checkAnimOnEnabled(string heroPosition, bool turnOffOnDeath)
        {
            if(turnOffOnDeath)
            {
                var hero = _sequenceController.getHeroByPosition(heroPosition);
                if(hero != null)
                {
                    var heroId = _heroesManager.getHeroId(hero);
                    var heroData = _battleModel.getHero(heroId);
                    if(heroData != null)
                        return heroData.IsLive;
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Preference order: first a step hero with the wanted role whose current-step damage is 0,
        /// then any step hero with that role; the match is removed from both lists. Failing that,
        /// attackers fall back to any hero on the turn side and defenders to any hero on the other
        /// side, alive unless dead heroes are allowed. Dead role slots get no fallback, and -1
        /// means no hero was found.
        /// </summary>
        private int getHeroByRole(SequenceShotHero shotHero, List<BattleStepHero> battleStepHeroes, List<GOHero> heroes, List<BattleStepHero> currentHeroes = null, bool isSetDeadHeroes = false)
        {
            int heroIndex = -1;
            if(currentHeroes != null)
                heroIndex = battleStepHeroes.FindIndex(hero => hero.Role == shotHero.heroRole && currentHeroes.Find(h => h.Id == hero.Id) != null && currentHeroes.Find(h => h.Id == hero.Id).Damage.fullDamage == 0);

            if(heroIndex == -1)
                heroIndex = battleStepHeroes.FindIndex(hero => hero.Role == shotHero.heroRole);

            int foundHeroId = -1;
            if(heroIndex != -1)
            {
                foundHeroId = battleStepHeroes[heroIndex].Id;
                battleStepHeroes.RemoveAt(heroIndex);
                heroes.Remove(_battleModel.getHero(foundHeroId));
            }
            else
            {
                GOHero goHero = null;
                switch(shotHero.heroRole)
                {
                    case HeroRole.Attacker:
                        goHero = heroes.Find(goHero2 => (isSetDeadHeroes || goHero2.IsLive) && goHero2.Side == _battleStep.turnSide);
                        break;
                    case HeroRole.Defender:
                        goHero = heroes.Find(goHero2 => (isSetDeadHeroes || goHero2.IsLive) && goHero2.Side != _battleStep.turnSide);
                        break;
                    case HeroRole.Dead:
                        break;
                }

                if(goHero != null)
                {
                    // Fallback heroes are identified by their index in the model, which is the
                    // same numbering used for portraits and rig heroes.
                    foundHeroId = _battleModel.getHeroIndex(goHero);
                    heroes.Remove(goHero);
                }
            }
            return foundHeroId;
        }

        /// <summary>
        /// Every shot ends with all rig heroes hidden; a gesture still open has its time ended so
        /// it cannot outlast the shot.
        /// </summary>
        private void shotEnd(SequenceShotBase endedShot)
        {
            _heroesManager.hideAllHeroes();
            if(_gesture != null)
                _battleView.gestureManager.endGestureTime();
        }

        /// <summary>
        /// Chooses which branch socket the sequence takes next. A successful free attack followed
        /// by a dodge, or a first Hit shot that turns into a fatality, stops the sequence, sets the
        /// flag for playNextSequence and returns 0. Otherwise non-QTE shots return 0, killing Hit
        /// or FreeAttack steps return 2, and other QTE shots return 0 after a successful gesture
        /// and 1 after a failed or missing one.
        /// </summary>
        private int getNextSocketId(SequenceShot endedShot)
        {
            BattleStep nextStep = _battleModel.currentStep;
            if (nextStep != null && _battleStep != null && _battleStep.SpecialName == "free_attack" && _gestureResult.HasValue && _gestureResult.Value > 0)
            {
                if (nextStep.ActionType == SequenceType.Dodge || nextStep.ActionType == SequenceType.DodgeDefend)
                {
                    _freeAttackDodge = true;
                    _sequenceController.stopSequence();
                    return 0;
                }
            }

            if(nextStep != null && _battleStep != null && _battleStep.ActionType == SequenceType.Hit && _sequenceController.isFirstShot && _battleModel.isFatality())
            {
                _fatality = true;
                _sequenceController.stopSequence();
                return 0;
            }

			if (endedShot == null || _battleModel.currentStep == null)
				return 0;

			if (!endedShot.isQTEScene)
				return 0;
            if ( null != _battleModel.currentStep )
            {
                if(  ( _battleModel.currentStep.ActionType == SequenceType.Hit ||  _battleModel.currentStep.ActionType == SequenceType.FreeAttack  )
                    && _battleModel.currentStep.isDeathType
                   )
                    return 2;
            }
				
            return _gestureResult.HasValue && _gestureResult.Value > 0 ? 0 : 1;
        }

        /// <summary>
        /// Returns an index into the shot list, or -1 to let the controller choose. For
        /// aoe_free_attack with exactly three shots, defenders with zero damage are counted: none
        /// selects the shot with chance 1, one selects chance 0.5, two or more select chance 0, and
        /// a missing match falls back to index 0. A critical hit that does not kill selects the win
        /// shot.
        /// </summary>
        private int getNextShot(List<SequenceShot> shots)
        {
            var step = _battleModel.currentStep;
            if(step == null)
                return -1;

            if(step.SpecialName == "aoe_free_attack" && shots != null && shots.Count == 3)
            {
                int deadHerosCount = 0;
                for(int i=0; i<step.Heroes.Length; i++)
                {
                    if(step.Heroes[i].Role == HeroRole.Defender && step.Heroes[i].Damage.fullDamage == 0)
                        deadHerosCount++;
                }

                float nextShotChance = 0f;
                if(deadHerosCount == 0)
                    nextShotChance = 1;
                else if(deadHerosCount == 1)
                    nextShotChance = 0.5f;

                var index = shots.FindIndex(shot => shot != null && shot.chance == nextShotChance);
                if(index >= 0)
                    return index;
                else
                    return 0;
            }

            if(step.IsCrit && !step.isDeathType)
                return shots.FindIndex(shot => shot != null && shot.isWinShot);

            return -1;
        }

        public void generateBattleStepWithResult(float result)
        {
            _battleModel.generateNextBattleStepWithQTE(result);
        }

        /// <summary>
        /// Fills the battle result once, and only when onBattleEnd has a subscriber. QTE counts are
        /// copied only for manual battles. The victory is flawless when no player hero has current
        /// health under its base maximum; team_killed and enemy_killed hold 1 for each dead hero
        /// and 0 for each living one, in model order.
        /// </summary>
        private void battleFinished()
        {
            if(_isBattleEndSended == false && onBattleEnd != null)
            {
                _isBattleEndSended = true;

                if(!_battleModel.isAutoBattle)
                {
                    _battleResult.qteWinCount = _qteDone;
                    _battleResult.qteFreeAttackCount = _qteFreeAttackDone;
                }
                _battleResult.dmg = (int)_battleModel.battleGenerator.dmg;
                _battleResult.dmg_taken = (int)_battleModel.battleGenerator.dmg_taken;
                _battleResult.heal = (int)_battleModel.battleGenerator.heal;
                _battleResult.enemySetKilled = _battleModel.getKilledSet();
                var heroes = _battleModel.getHeroes(HeroSide.Player);
                var enemyHeroes = _battleModel.getHeroes(HeroSide.Enemy);
                var heroesKilled = new List<int>();
                var enemiesKilled = new List<int>();
                bool flawlessVictory = true;
                for(int i = 0; i < heroes.Length; ++i)
                {
                    if( flawlessVictory && heroes[i].CurrentHealth < heroes[i].BaseMaxHealth )
                    {
                        flawlessVictory = false;
                    }
                    heroesKilled.Add( heroes[i].IsLive ? 0 : 1);
                }
                for(int i = 0; i < enemyHeroes.Length; ++i)
                {
                    enemiesKilled.Add(enemyHeroes[i].IsLive ? 0 : 1);
                }

                _battleResult.team_killed = heroesKilled.ToArray();
                _battleResult.enemy_killed = enemiesKilled.ToArray();
                _battleResult.flawless_victory = flawlessVictory ? 1 : 0;
                _battleView.onBattleEnd();
                onBattleEnd();
            }
        }

        /// <summary>
        /// Does nothing until battleFinished has recorded the result, so the dialog cannot open
        /// before the battle is finished.
        /// </summary>
        private void showEndDialog()
        {
            if(_isBattleEndSended && onShowEndDialog != null)
            {
                onShowEndDialog();
            }
        }

        /// <summary>
        /// Bound to the screen's battle-start event; the modification is shown at that point only
        /// during the opening AlliesPresent state and only if the modification asks for it.
        /// </summary>
        private void showIntroModifier()
        {
            if(_battleState is AlliesPresentBattleState && _battleModel.battleGenerator.modification.isShowOnIntro)
                _battleScreen.showModification();
        }

        /// <summary>
        /// Camera shake asks this to tell critical shots apart; no current step counts as not
        /// critical.
        /// </summary>
        private bool isCritShot() { return _battleModel.currentStep == null ? false : _battleModel.currentStep.IsCrit; }

        /// <summary>
        /// Answers a cutscene audio request with the audio group of the rig hero at the given
        /// position, or an empty string when no hero is there.
        /// </summary>
        private string getHeroSoundGroup(string heroPosition)
        {
            string soundGroup = string.Empty;
            var hero = _sequenceController.getHeroByPosition(heroPosition);
            if(hero != null)
                soundGroup = hero.audioGroup;
            return soundGroup;
        }
        #endregion

        #region shotView
        /// <summary>
        /// Weapon changes from cutscene events are resolved by position through the sequence
        /// controller; unknown positions are ignored.
        /// </summary>
        private void heroChangeWeapon(string positionName, string weaponName)
        {
            var hero = _sequenceController.getHeroByPosition(positionName);
            if(hero != null)
                _heroesManager.setWeapons(hero, weaponName);
        }

        private void changeWeaponVisible(string heroPosition, bool showRight, bool showLeft)
        {
            var hero = _sequenceController.getHeroByPosition(heroPosition);
            if(hero != null)
                _heroesManager.changeWeaponsVisible(hero, showRight, showLeft);
        }

        #endregion

        #region stateView
        /// <summary>
        /// heroNum is both the index passed to the model and the portrait id used by the view.
        /// </summary>
        private void createPortrait(int heroNum)
        {
            var hero = _battleModel.getHero(heroNum);
            _battleView.createPortrait(heroNum, hero, hero.HeroName);
        }

        private void setPortraitAsSpecial(int heroId, bool isActiveSpecial)
        {
            _battleScreen.initiativePanel.setPortraitSpecial(heroId, isActiveSpecial);
            _battleScreen.initiativePanel.updatePortraitsPositions();
        }

        /// <summary>
        /// Rebuilds portrait order from the generator's turn order, skipping passive entries. The
        /// first entry for a hero places its portrait and records whether it is Active; a later
        /// Attack entry for the same hero marks it special. For example, [h1 Attack, h2 Active, h1
        /// Attack] places h1 then h2 and marks both special.
        /// </summary>
        private void heroesOrderChange()
        {
            var turnOrder = _battleModel.battleGenerator.getTurnOrder();
            _battleView.initiativePanel.startArrangePortraits();
            Dictionary<int, bool> idOnOrder = new Dictionary<int, bool>();
            for(int i=0; i<turnOrder.Length; i++)
            {
                if(turnOrder[i].abilityType == AbilityType.Passive)
                    continue;

                int heroId = turnOrder[i].heroId;
                if(idOnOrder.ContainsKey(heroId))
                {
                    if(turnOrder[i].abilityType == AbilityType.Attack)
                        idOnOrder[heroId] = true;
                }
                else
                {
                    var hero = _battleModel.getHero(heroId);
                    _battleView.initiativePanel.changePortraitPosition(heroId);
                    changeBuff(heroId, hero, false);
                    idOnOrder.Add(heroId, turnOrder[i].abilityType == AbilityType.Active);
                }
            }

            _battleView.initiativePanel.endArrangePortraits();
            foreach(KeyValuePair<int, bool> entry in idOnOrder)
            {
                _battleView.initiativePanel.setPortraitSpecial(entry.Key, entry.Value);
            }

            _previousTurnOrder = turnOrder;
        }

        /// <summary>
        /// Updates health, buffs and rage for every hero in the current step, once per sequence. A
        /// stunned hero loses its special marker, the screen's damaged effect plays when the step's
        /// first hero is an enemy, and the hit reaction is stronger after a successful gesture.
        /// </summary>
        public void showDamage()
        {
            if(_damageShowed)
                return;

            _damageShowed = true;

            var step = _battleModel.currentStep;

            if (step.IsRageChange)
            {
                rageChanged(true, _battleModel.battleGenerator.getPlayerRage(), _battleModel.battleGenerator.getPlayerRageDescription());
            }

            for(int i=0; i<step.Heroes.Length; i++)
            {
                var heroId = step.Heroes[i].Id;
                var hero = _battleModel.getHero(heroId);
                
                // hiding special name if any
                _battleView.initiativePanel.hideSpecialName(heroId);
                
                _battleView.initiativePanel.updateHealth(heroId, hero.CurrentHealth, step.Heroes[i].Damage, !hero.IsLive, step.Heroes[i].Heal);
                changeBuff(heroId, hero, true);
                if(hero.HeroBuffs.Stun)
                    _battleView.initiativePanel.setPortraitSpecial(heroId, false);
            }
            _battleView.initiativePanel.sortDamage();

            if(step.Heroes[0].Side == HeroSide.Enemy)
                _battleView.damaged();

            _battleScreen.heroDamaged(_gestureResult.HasValue && _gestureResult.Value > 0);

            if(_battleModel.battleGenerator.modification.isShowOnDamage && _battleModel.getHero(step.Heroes[0].Id).IsShooter)
                _battleScreen.showModification();
        }

        /// <summary>
        /// Poison ticks come from the generator outside any cutscene, so health is updated directly
        /// without the once-per-sequence guard.
        /// </summary>
        public void showPoisonDamage(int heroId, Data.Battle.Damage damage)
        {
            var hero = _battleModel.getHero(heroId);
            _battleView.initiativePanel.updateHealth(heroId, hero.CurrentHealth, damage, !hero.IsLive);

            _battleView.showModification();
        }

        /// <summary>
        /// Shows the counts of positive and negative buffs on the hero's portrait.
        /// </summary>
        private void changeBuff(int heroId, GOHero hero, bool isShowNewBuffs)
        {
            _battleView.initiativePanel.changePortraitBuff(heroId, hero.HeroBuffs.positiveBuffsCount(), hero.HeroBuffs.negativeBuffsCount());
        }

        /// <summary>
        /// With no current step the turn is treated as the player's, which also keeps the surrender
        /// button hidden.
        /// </summary>
        private bool isPlayerTurn()
        {
            if(_battleModel.currentStep != null)
                return _battleModel.currentStep.turnSide == HeroSide.Player;
            return true;
        }

        /// <summary>
        /// Clearing _isNewSequence before the unletterbox animation lets the callback tell whether
        /// another sequence started meanwhile; only the sequence that was skipped is stopped.
        /// </summary>
        private void skipCutscene()
        {
            _isNewSequence = false;
            _battleView.unLetterboxing(() =>
                {
                    if(!_isNewSequence)
                        _sequenceController.stopSequence();
                });
        }
        #endregion

        #region fatality
        /// <summary>
        /// Writes straight into the shared battle parameters, so the new chance applies to every
        /// later fatality check of this model.
        /// </summary>
        public void setFatalityChance(float newFatalityChance)
        {
            _battleModel.battleParameters.parameters.fatalityChance = newFatalityChance;
        }
        #endregion

        #region selector
        /// <summary>
        /// Looks for the step attacker's Faction ability and returns the ids of opposing heroes in
        /// the step whose faction matches its target faction; an attacker without that ability
        /// gives an empty list. playNextSequence uses a non-empty result to tell selector listeners
        /// that a hated enemy is present.
        /// </summary>
        private List<int> getHatedEnemies()
        {
            List<int> ids = new List<int>();
            GOHero attacker = _battleModel.getHero(Array.Find(_battleStep.Heroes, (hero) => hero.Role == HeroRole.Attacker).Id);
            GOHeroAbility hatedAbility = attacker.HeroAbilities.Find(ability => ability.AbilityType == AbilityType.Faction);
            BattleStepHero[] bsHeroes = Array.FindAll(_battleStep.Heroes, (hero) => hero.Side != attacker.Side);
            GOHero[] heroes = Array.ConvertAll(bsHeroes, (hero) => _battleModel.getHero(hero.Id));
            if(hatedAbility == null)
                return ids;
            
            for(int i=0; i<heroes.Length; i++)
            {
                if(heroes[i].Faction == hatedAbility.target_faction)
                    ids.Add(bsHeroes[i].Id);
            }
            return ids;
        }

        /// <summary>
        /// Lists living enemy ids in turn order; a hero listed more than once in the turn order
        /// appears more than once here.
        /// </summary>
        private List<int> getEnemiesId()
        {
            var result = new List<int>();
            var turnOrder = _battleModel.battleGenerator.getTurnOrder();
            for (int i = 0; i < turnOrder.Length; i++)
            {
                var hero = _battleModel.getHero(turnOrder[i].heroId);
                if (hero.IsLive && hero.Side == HeroSide.Enemy)
                {
                    result.Add(turnOrder[i].heroId);
                }
            }
            return result;
        }

        /// <summary>
        /// One value per Attack entry of a living enemy, measuring lost health: 0 at full health
        /// and rising as health drops.
        /// </summary>
        private List<float> getEnemiesHealth()
        {
            var result = new List<float>();
            var turnOrder = _battleModel.battleGenerator.getTurnOrder();
            for (int i = 0; i < turnOrder.Length; i++)
            {
                var hero = _battleModel.getHero(turnOrder[i].heroId);
                if (turnOrder[i].abilityType == AbilityType.Attack && hero.IsLive && hero.Side == HeroSide.Enemy)
                {
                    result.Add(1.0f - hero.CurrentHealth / hero.BaseMaxHealth);
                }
            }
            return result;
        }
        #endregion

        #region seq
        /// <summary>
        /// Preloads the opening cutscenes before they are needed: for each hero, the sequences
        /// where it acts as attacker, using AlliesPresent for enemy heroes and EnemyPresent for
        /// player heroes, plus every selector sequence for a swordsman attacker.
        /// </summary>
        private void loadMainSequences()
        {
            var heroes = _battleModel.getHeroes();
            for(int i=0; i<heroes.Length; ++i)
            {
                var sequences = _sequenceManager.selectSequences(new SequenceQuery(){action = heroes[i].Side == HeroSide.Enemy ? SequenceType.AlliesPresent : SequenceType.EnemyPresent, heroes = new List<HeroQuery>(){new HeroQuery(){heroRole = HeroRole.Attacker, heroType = heroes[i].heroType, heroName = heroes[i].HeroName}}});
                foreach(var seq in sequences)
                    _sequenceLoader.loadSequence(seq);
            }
            var selectorSequences = _sequenceManager.selectSequences(new SequenceQuery(){category = CutsceneSequenceCategory.Selector, heroes = new List<HeroQuery>(){new HeroQuery(){heroRole = HeroRole.Attacker, heroType = HeroType.Swordsman}}});
            foreach(var seq in selectorSequences)
                _sequenceLoader.loadSequence(seq);
        }

        private void lastShot()
        {
        }
        #endregion

        public void addRageToSide(HeroSide side, float rageCount)
        {
            _battleModel.battleGenerator.addRageToSide(side, rageCount);
        }

        /// <summary>
        /// Player rage at or above 100 shows the special buttons and anything below hides them; the
        /// value is passed to listeners truncated to an int.
        /// </summary>
        private void rageChanged(bool isPlayer, float newValue, string rageDescription)
        {
            _battleView.setRageValue(isPlayer, newValue, rageDescription);

            if (isPlayer)
            {
                if (newValue >= 100)
                    changeSpecialVisible(true);
                if (newValue < 100)
                    changeSpecialVisible(false);

                if(onPlayerRageChanged != null)
                    onPlayerRageChanged((int)newValue);
            }
        }

        /// <summary>
        /// In manual battles, toggles the special button for each player hero. Even when shown, a
        /// hero that is stunned or already has an Active turn queued stays hidden. The hero index i
        /// is also used as the turn-order hero id.
        /// </summary>
        private void changeSpecialVisible(bool isVisible)
        {   
            if(_battleModel.isAutoBattle)
                return;
            var turnOrder = _battleModel.battleGenerator.getTurnOrder();
            var heroes = _battleModel.getHeroes();
            bool visib = isVisible;
            for (int i = 0; i < heroes.Length; ++i)
            {
                visib = isVisible;
                if (heroes[i].Side == HeroSide.Player)
                {
                    if (isVisible)
                    {
                        if ((heroes[i].HeroBuffs.Stun) || (Array.Find(turnOrder, turn => turn.heroId == i && turn.abilityType == AbilityType.Active) != null))
                        {
                            visib = false;
                        }
                    }
                    _battleView.initiativePanel.toggleSpecialActive(i, visib);
                }
            }
            _battleView.initiativePanel.updatePortraitsPositions();
        }

        /// <summary>
        /// Passes straight through to the gesture manager; used to keep tutorial gestures from
        /// failing.
        /// </summary>
        public bool tutorialLockGestureFail
        {
            get
            {
                return _battleView.gestureManager.tutorialLockGestureFail;
            }
            set
            {
                _battleView.gestureManager.tutorialLockGestureFail = value;
            }
        }

        #region gesture
        /// <summary>
        /// Three paths. A step whose QTE outcome is already decided (outside the selector)
        /// completes at once with 1 or 0. Auto-battle completes with a generated score or, in the
        /// selector, a random enemy target. Otherwise the named gesture is loaded and started,
        /// using the meta's position, scale and duration only where the meta marks them as changed.
        /// </summary>
        public void showGesture(string gestureName, GestureChangedMeta meta, bool isLast)
        {
            if(_battleModel.currentStep != null && _battleModel.currentStep.isQTEWin != null && !(_battleState is SelectorBattleState))
            {
                gestureComplete(_battleModel.currentStep.isQTEWin.Value ? 1 : 0);
                return;
            }

            float? autobattleResult = null;
            if (_battleModel.isAutoBattle)
            {
                // Auto-battle fakes a gesture score from the attack probability instead of waiting
                // for input. N is the expected success level, and the two random ranges are built
                // around it. value1 is drawn between max(2N-1, 0) and 2*min(1-N, N) +
                // max(2N-1, 0). value2 is drawn from a half-unit window that starts at
                // max(min(N-0.25, 0.5), 0). The final score is the mean of the two. For example,
                // with N = 0.6, value1 falls in [0.2, 1.0] and value2 in
                // [0.35, 0.85].
                var N = (_battleModel.battleParameters.parameters.SuccessEVCoef1*(_battleModel.battleGenerator.attackProbability))/_battleModel.battleParameters.parameters.SuccessEVCoef2 + _battleModel.battleParameters.parameters.SuccessEVCoef3;
                float value1 = UnityEngine.Random.Range(Mathf.Max(2 * N - 1, 0), 2 * Mathf.Min(1 - N, N) + Mathf.Max(2 * N - 1, 0));
                float value2 = UnityEngine.Random.Range(Mathf.Max(Mathf.Min(N - 0.25f, 0.5f), 0), Mathf.Max(Mathf.Min(N - 0.25f, 0.5f), 0) + 0.5f);
                autobattleResult = (value1 + value2) * 0.5f;
            }

            if (autobattleResult.HasValue)
            {
                if (_battleModel.currentStep != null && !(_battleState is SelectorBattleState))
                {
                    gestureComplete(autobattleResult.Value);
                }
                else if (_battleState is SelectorBattleState)
                {
                    // The selector in auto-battle picks a uniformly random enemy, which may
                    // include dead ones, since the list is not filtered by IsLive.
                    var targets = _battleModel.getHeroes(HeroSide.Enemy);
                    gestureData(targets[_rnd.Next(targets.Length)]);
                }
            }
            else
            {
                // A fresh GestureMeta supplies the default position and scale for any value the
                // incoming meta did not change.
                GestureMeta resetMeta = new GestureMeta();
                _gesture = _battleView.gestureManager.loadGesture(gestureName, meta.positionChanged ? meta.gesturePosition : resetMeta.gesturePosition, meta.scaleChanged ? meta.gestureScale : resetMeta.gestureScale, isLast);
                _gesture.setGestureTime(meta.durationChanged ? meta.gestureDuration : _gesture.getDefaultDuration);
                _gesture.setMeta(meta);

                // The state configures the gesture with the number of living enemies, the
                // hated-enemy ids, the enemy ids in turn order and their lost-health values.
                _battleState.setupGesture(_gesture, 
                    Array.FindAll(_battleModel.getHeroes(), hero=>hero.Side == HeroSide.Enemy && hero.IsLive).Length,
                    getHatedEnemies(),
                    getEnemiesId(),
                    getEnemiesHealth());
                _battleView.gestureManager.startGesture();
                if(onShowGesture != null)
                    onShowGesture(gestureName);

                if (_battleModel.currentStep != null)
                {
                    if ( _battleModel.currentStep.ActionType == SequenceType.FreeAttack &&
                         !(_battleState is SelectorBattleState) &&
                         onFreeAttack != null)
                        onFreeAttack();
                }
                if (_gesture is GestureMultiSelect)
                {
                    // Counts multi-select gestures shown, the denominator of the target-select
                    // percentage in sendStat.
                    _qteSelectedShowed++;
                }
                // Clears the previous gesture's data and score so later checks see only this
                // gesture's outcome.
                _gestureData = null;
                _gestureResult = null;
            }
        }

        private void hideGesture()
        {
            if(_gesture != null)
                _battleView.gestureManager.endGestureTime();
        }
        /// <summary>
        /// Records the score, switches QTE slowmo off and feeds the score to the model, which
        /// generates the next step. The score is stored per gesture name before generation, with
        /// free attacks stored as 1 or 0; errors while storing are ignored so step generation still
        /// runs. The checks after generation read the newly generated step: free-attack QTEs count
        /// as done when the score is above 0, others when it is at least 0.5.
        /// </summary>
        public void gestureComplete(float value)
        {
            if(onGestureComplete != null)
                onGestureComplete(value);

            if (_gesture != null && _gesture.gestureRectTransform != null)
            {
                try
                {
                    List<float> values;
                    if (!_qteComplete.TryGetValue(_gesture.gestureRectTransform.name, out values))
                    {
                        values = new List<float>();
                        _qteComplete.Add(_gesture.gestureRectTransform.name, values);
                    }
                    if (_battleModel.currentStep.ActionType == SequenceType.FreeAttack)
                    {
                        values.Add(value > 0 ? 1 : 0);
                    }
                    else
                    {
                        values.Add(value);
                    }
                }
                catch
                {
                }
            }

            _sequenceController.prepareGesture(false);
            _sequenceController.turnOffCurrentQTESlowmo();
            _gesture = null;

            _gestureResult = value;
            generateBattleStepWithResult(value);

            if (_battleModel.currentStep != null && _battleModel.currentStep.ActionType == SequenceType.FreeAttack && onFreeAttackQTEComplete != null)
                onFreeAttackQTEComplete(true);

            if (_battleModel.currentStep != null)
            {
                _sequenceController.prepareShotWithType(_battleModel.currentStep.getCutsceneType(true));
            }
            if (_battleModel.currentStep != null && _battleModel.currentStep.ActionType == SequenceType.FreeAttack)
            {
                if (value > 0)
                {
                    _qteFreeAttackDone++;
                }
            }
            else
            {
                if (value >= 0.5f)
                {
                    _qteDone++;
                }
            }

            if (_battleModel.currentStep != null && _battleModel.currentStep.PassiveAbility != null)
            {
                ShowPortraitSpecialName(_battleModel.currentStep.PassiveAbility.AbilityName);
            }
        }

        /// <summary>
        /// Called from outside on a failed gesture: the cutscene type switches to the failure
        /// variant, and a free attack also reports failure and ends the current shot after 0.5
        /// seconds.
        /// </summary>
        public void gestureFail()
        {
            if (_battleModel.currentStep != null)
            {
                _sequenceController.prepareShotWithType(_battleModel.currentStep.getCutsceneType(false));
            }

            if (_battleModel.currentStep != null && _battleModel.currentStep.ActionType == SequenceType.FreeAttack)
            {
                if (onFreeAttackQTEComplete != null)
                    onFreeAttackQTEComplete(false);
                _sequenceController.stopShotwithDelay(0.5f);
            }
        }

        /// <summary>
        /// Completion path for target-select gestures: the chosen object is kept for
        /// getLastGestureData and the selection is reported to listeners as a score of 1.
        /// </summary>
        public void gestureData(object obj)
        {
            if(onGestureComplete != null)
                onGestureComplete(1);

            _gestureData = obj;
            _sequenceController.prepareGesture(false);
            _sequenceController.turnOffCurrentQTESlowmo();
            _qteSelectedDone++;
            _gesture = null;
        }

        public object getLastGestureData()
        {
            return _gestureData;
        }

        public void changeGestureEnabled(bool enabled)
        {
            _battleView.gestureManager.gestureEnable = enabled;
        }
        #endregion

        #region sound
        /// <summary>
        /// Loads every audio group used by the current rig heroes plus the two shared battle SFX
        /// groups; unloadSoundGroups releases the same set in reverse order.
        /// </summary>
        private void loadSoundGroups()
        {
            var soundGroups = getHeroesAudioGroups();
            for(int i=0; i < soundGroups.Count; i++)
            {
                AudioHelper.loadAudioGroup(soundGroups[i], string.Empty);
            }
            AudioHelper.loadAudioGroup(SFXBattle, string.Empty);
            AudioHelper.loadAudioGroup(SFXBattle2D, string.Empty);
        }

        private void unloadSoundGroups()
        {
            var soundGroups = getHeroesAudioGroups();
            for(int i=soundGroups.Count-1; i >= 0; --i)
            {
                AudioHelper.unloadAudioGroup(soundGroups[i]);
            }
            AudioHelper.unloadAudioGroup(SFXBattle);
            AudioHelper.unloadAudioGroup(SFXBattle2D);
        }

        /// <summary>
        /// Each hero's audioGroup may list several groups separated by ';'; duplicates are dropped,
        /// so "a;b" and "b;c" give [a, b, c].
        /// </summary>
        private List<string> getHeroesAudioGroups()
        {
            var soundGroups = new List<string>();
            var count = _heroesManager.heroesCount;
            for(int i=0; i<count; ++i)
            {
                var sg = _heroesManager.getHero(i).audioGroup.Split(';');
                for(int j = 0; j < sg.Length; ++j)
                {
                    if(!soundGroups.Contains(sg[j]))
                        soundGroups.Add(sg[j]);
                }
            }
            return soundGroups;
        }

        /// <summary>
        /// The particle attaches to the activator's own transform, or, when a hero is set, to the
        /// bone found by name under that hero. Weapon particles also need the bone to hold a child
        /// and, if a weapon name is given, the first child to carry that name; otherwise no
        /// particle is spawned.
        /// </summary>
        private void playParticle(ActivateParticle particleActivator)
        {
            if (particleActivator == null)
            {
                _log.LogError(LogTag, "The object of type 'ActivateParticle' has been destroyed but you are still trying to access it");
                return;
            }
            var parent = particleActivator.transform;
            if(particleActivator.hero != null)
            {
                parent = Platform.SceneUtils.findChildRecursive(particleActivator.hero, particleActivator.boneName);
                if(particleActivator.isWeapon)
                {
                    if(parent.childCount == 0)
                        parent = null;
                    else if(!string.IsNullOrEmpty(particleActivator.weaponName) && parent.GetChild(0).name != particleActivator.weaponName)
                        parent = null; 
                }
            }

            if(parent != null && particleActivator.particlePrefab != null)
            {
                var part = GameObject.Instantiate(particleActivator.particlePrefab);
                _particlePlayer.playParticle(part, parent, particleActivator.offsetPosition, particleActivator.offsetRotation, particleActivator.isRotate);
                particleActivator.setParticle(part.gameObject);
            }
        }
        #endregion

        #region tactics
        /// <summary>
        /// Tactic choice is offered only in manual battles with tactics enabled; listeners hear
        /// about it either way, but the choice panel opens only on the player's turn.
        /// </summary>
        private void showTactics()
        {
            if(_battleModel.isAutoBattle)
                return;

            if(!_battleSettings.isUseTactics)
				return;

			if (onTacticsShowed != null)
				onTacticsShowed();

			if (_battleStep.turnSide == HeroSide.Player)
				_battleView.showTactics(_battleModel.getTactics());
        }

        /// <summary>
        /// Stores the chosen tactic in the model and counts it at slot id + 1. When a tactic was
        /// actually selected, the current shot ends after 0.5 seconds.
        /// </summary>
        private void tacticsSelected(int id, bool isTacticSelected)
        {
            if(!_battleSettings.isUseTactics)
                return;

			if (onTacticSelected != null)
				onTacticSelected();

            _battleModel.setTactic(id);
            _playerTacticsSelected[id + 1]++;
            if(isTacticSelected)
                _sequenceController.stopShotwithDelay(0.5f);
        }

        /// <summary>
        /// Shows the current tactic's name, or an empty name when none is set, marked as the
        /// player's or the enemy's by the current step's turn side.
        /// </summary>
        private void showCurrentTactic()
        {
            if(!_battleSettings.isUseTactics)
                return;

            if(_battleSettings.isUseTactics && _battleModel != null && _battleModel.currentStep != null)
            {
                var tactic = _battleModel.getCurrentTactic();
                _battleView.setCurrentTactic((tactic == null) ? string.Empty : tactic.TacticName, _battleModel.currentStep.turnSide == HeroSide.Player, tactic);
            }
        }

        /// <summary>
        /// Ignored once the battle is complete. Behind a fader blink it marks the surrender,
        /// disables gestures, sets every player hero's health to 0, finishes the model as a loss
        /// and jumps straight to the End state, pausing shots around the change.
        /// </summary>
        private void surrender()
        {
            if (_battleModel.isBattleComplete)
                return;

            _battleScreen.blinkFader(FaderBlinkTime, delegate
                {
                    _isSurrender = true;
                    changeGestureEnabled(false);
                    _sequenceController.pauseShot();

                    var heroes = _battleModel.getHeroes(HeroSide.Player);
                    for(int i = 0; i < heroes.Length; ++i)
                        heroes[i].CurrentHealth = 0;
                    _heroesManager.hideAllHeroes();
                    _battleModel.battleFinish(false);

                    playNextSequence(BattleStateType.End);
                    _battleView.removeCurrentTactic(true);
                    _battleView.setAutobattleButtonsShowed(false);

                    _sequenceController.resumeShot();
                });
        }

        /// <summary>
        /// A speed of 0 pauses the current shot and sets Unity's global timescale to 0; any other
        /// value is passed to the sequence controller and playback resumes.
        /// </summary>
        private void onChangeSpeed(float newSpeed)
        {
            if(newSpeed == 0)
            {
                _sequenceController.pauseShot();
                Time.timeScale = 0;
            }
            else
            {
                _sequenceController.setSpeed(newSpeed);
                _sequenceController.resumeShot();
            }
        }

        /// <summary>
        /// Behind a fader blink, the model generates the rest of the battle in one go and playback
        /// jumps to the End state, skipping the remaining cutscenes.
        /// </summary>
        private void onAutobattleSkip()
        {
            if (_battleModel.isBattleComplete)
                return;

            _battleScreen.blinkFader(FaderBlinkTime, delegate
                {
                    _sequenceController.pauseShot();

                    _heroesManager.hideAllHeroes();
                    _battleModel.generateBattle();

                    playNextSequence(BattleStateType.End);
                    _battleView.removeCurrentTactic(true);
                    _battleView.setAutobattleButtonsShowed(false);

                    _sequenceController.resumeShot();
                });
        }

        /// <summary>
        /// Counts ability activations for player heroes by their position among player-side heroes.
        /// For example, if player heroes sit at model indices 0, 2 and 4, an activation by hero 4
        /// increments slot 2.
        /// </summary>
        private void activateAbilityStat(int heroId, bool isActiveSpecial)
        {
            if (_battleModel.getHero(heroId).Side == HeroSide.Enemy)
                return;

            var allHeroes = _battleModel.getHeroes();
            var heroes = Array.FindAll(allHeroes, (currentHero) => currentHero.Side == HeroSide.Player); 
            var hero = allHeroes[heroId];
            _heroesAbilityCount[Array.IndexOf(heroes, hero)]++;
        }

        private void battleCanceled()
        {
            sendStat(null);
        }

        /// <summary>
        /// Builds one battle_data event describing both teams, difficulty, tactics and modifier.
        /// The result field reads battle_start for start reports, win or lose once the model has a
        /// result, and quit_in_preview otherwise; the detailed section (rewards, length, abilities,
        /// tactics, QTE rates) is added only when a result exists.
        /// </summary>
        public void sendStat(BattleResult result, bool isBattleStart = false)
        {
            // Делаем событие отчета о бое.
            Stat.StatEvent e = new Stat.StatEvent(Stat.StatEventType.battle_data, new List<Stat.EventField>());
            // Одолеваем список героев и их характеристки, для включения в отчет.
            GOHero[] heroes = _battleModel.getHeroes();
            GOHero[] playerHeroes = Array.FindAll(heroes, hero => hero.Side == HeroSide.Player);
            GOHero[] enemyHeroes = Array.FindAll(heroes, hero => hero.Side == HeroSide.Enemy);

            // Включаем данные соотношения сил в отчет.
            int battleDifficulty = -1;
            try
            {
                // The difficulty ratio is sent as a percentage; if the conversion throws, the
                // value stays -1 and is reported as 0.
                battleDifficulty = Convert.ToInt16(BattleUtility.getBattleDifficulty(_battleModel.getHeroes()).weightRatio * 100);
            }
            catch
            {
            }
            e.customFields.Add(new Stat.EventField("ratio", Stat.EventFieldType.ui16, (battleDifficulty < 0 ? 0 : battleDifficulty)));

            int restingHeroesCount = 0;
            foreach(KeyValuePair<string, PlayerHero> entry in _gameModel.player.heroes.by_id)
            {
                if(entry.Value.status == GOHeroStatus.recovery)
                    restingHeroesCount++;
            }
            e.customFields.Add(new Stat.EventField("resting_heroes_in_party", Stat.EventFieldType.ui8, restingHeroesCount));

            e.customFields.Add( new Stat.EventField( "dynamic_difficulty", Stat.EventFieldType.ui16, _battleModel.battleGenerator.attackProbability ) );

            // Включаем предпочитаемые тактики для нашей группы.
            BattleTacticExtension[] tactics = _battleModel.getTactics();
            for (int i = 0; i < tactics.Length; i++)
            {
                // Tactic names are numbered from 1 in the field name, following the order returned
                // by getTactics.
                e.customFields.Add(new Stat.EventField(String.Format("player_tactic_{0}", i + 1), Stat.EventFieldType.pd, tactics[i].TacticName ) );
            }

            for (int i = 0; i < playerHeroes.Length; i++)
            {
                e.customFields.Add( new Stat.EventField( String.Format( "player_hero_id_{0}", i + 1 ), Stat.EventFieldType.pd16, playerHeroes[i].HeroName ) );
                e.customFields.Add( new Stat.EventField( String.Format( "player_hero_level_{0}", i + 1 ), Stat.EventFieldType.ui16, playerHeroes[i].Level ) );
                e.customFields.Add( new Stat.EventField( String.Format( "player_hero_enhanced_{0}", i + 1 ), Stat.EventFieldType.ui16, playerHeroes[i].EnhanceLevel ) );
            }
            for (int i = 0; i < enemyHeroes.Length; i++)
            {
                e.customFields.Add( new Stat.EventField( String.Format( "enemy_hero_id_{0}", i + 1 ), Stat.EventFieldType.pd16, enemyHeroes[i].HeroName ) );
                e.customFields.Add( new Stat.EventField( String.Format( "enemy_hero_level_{0}", i + 1 ), Stat.EventFieldType.ui16, enemyHeroes[i].Level ) );
                e.customFields.Add( new Stat.EventField( String.Format( "enemy_hero_enhanced_{0}", i + 1 ), Stat.EventFieldType.ui16, enemyHeroes[i].EnhanceLevel ) );
            }

            e.customFields.Add(new Stat.EventField("battle_modifier", Stat.EventFieldType.pd, string.IsNullOrEmpty(_battleModel.modifier) ? "none" : _battleModel.modifier));
            string resultStr = "quit_in_preview";
            if(isBattleStart)
                resultStr = "battle_start";
            else if(_battleModel.isWin != null)
                resultStr = _battleModel.isWin.Value ? "win" : "lose";
            e.customFields.Add(new Stat.EventField("result", Stat.EventFieldType.gd, resultStr));
            if(_battleModel.isWin != null)
            {
                if(result.rewards != null)
                {
                    e.customFields.Add(new Stat.EventField("player_exp", Stat.EventFieldType.ui16, result.rewards.exp));
                    e.customFields.Add(new Stat.EventField("gold_reward", Stat.EventFieldType.ui16, result.rewards.gold));
                }

                try
                {
                    // Whole seconds since the fight started; if there is no start time the
                    // exception is caught and the field is left out, and negative values are sent
                    // as 0.
                    int battleLength = Convert.ToInt32(( DateTime.Now - _startBattleTime.Value ).TotalSeconds);
                    e.customFields.Add(new Stat.EventField("battle_length", Stat.EventFieldType.ui32, battleLength < 0 ? 0 : battleLength));
                }
                catch
                {
                }

                e.customFields.Add(new Stat.EventField("player_ability_1_count", Stat.EventFieldType.ui8, _heroesAbilityCount[0] ));
                e.customFields.Add(new Stat.EventField("player_ability_2_count", Stat.EventFieldType.ui8, _heroesAbilityCount[1] ));
                e.customFields.Add(new Stat.EventField("player_ability_3_count", Stat.EventFieldType.ui8, _heroesAbilityCount[2] ));

                // Field names use the raw slot index, so slot 0 holds tactic id -1 and slot 3
                // holds tactic id 2.
                for(int i = 0; i < _playerTacticsSelected.Length; ++i)
                    e.customFields.Add(new Stat.EventField(String.Format("player_tactic_{0}_count", i), Stat.EventFieldType.ui8, _playerTacticsSelected[i] ));

                e.customFields.Add(new Stat.EventField("is_autobattle", Stat.EventFieldType.ui8, _battleModel.isAutoBattle ? 1 : 0 ));
                e.customFields.Add(new Stat.EventField("is_surrender", Stat.EventFieldType.ui8, _isSurrender ? 1 : 0 ));

                foreach(KeyValuePair<string, List<float>> entry in _qteComplete)
                {
                    var values = entry.Value;
                    float complete = 0;
                    for (int i = 0; i < values.Count; i++)
                    {
                        complete+= values[i];
                    }
                    // Mean score for the gesture times 100, truncated; scores [1, 0, 0.5] give 50.
                    e.customFields.Add(new Stat.EventField(String.Format("QTE_{0}", entry.Key ), Stat.EventFieldType.ui8, (int)(complete/values.Count*100) ));
                    e.customFields.Add(new Stat.EventField(String.Format("QTE_{0}_showed", entry.Key ), Stat.EventFieldType.ui8, values.Count ));
                }

                // Share of target-select gestures that got a choice, as a truncated percentage; 3
                // done out of 4 shown gives 75, and none shown gives 0.
                e.customFields.Add(new Stat.EventField("targetselect_done_percentage", Stat.EventFieldType.ui8, _qteSelectedShowed == 0 ? 0 : (int)((float)_qteSelectedDone / (float)_qteSelectedShowed * 100) ));
            }

            // The same event goes to the global group and to each battle-mode group listed here.
            _stat.sendEvent(e, new Stat.StatFieldsName.FieldGroups[] 
                {
                    Stat.StatFieldsName.FieldGroups.Global,
                    Stat.StatFieldsName.FieldGroups.BattlePvE,
                    Stat.StatFieldsName.FieldGroups.BattlePvP,
                    Stat.StatFieldsName.FieldGroups.BattlePvPBuiding,
                    Stat.StatFieldsName.FieldGroups.BattlePvPShip,
                    Stat.StatFieldsName.FieldGroups.BattleClanWar
                });
        }
        #endregion
    }
}
