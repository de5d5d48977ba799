/*
 * Simulates a battle turn by turn over a shared hero list whose indexes serve as hero ids. A
 * caller runs init, addHero, prepareNewBattleSegment and initialSortHeroes. It then repeats
 * getNextStep, optionally tryFatality and getStepResult for an attack waiting on its gesture, and
 * then turnEnd. getBattleResult drives the same cycle with rolled gestures. The front of
 * _turnOrder is the acting turn. Steps that do damage pass through applyStep, which runs the
 * passive hooks, changes health, rage and totals, and decides the segment.
 */
using System;
using System.Collections.Generic;
using Data.Battle;
using Data.GameObjects;
using Platform.Storage;

namespace Game.Battle.Generator
{
    using Modification;

    /// <summary>
    /// Runs the turns of a battle: the turn order by initiative, each turn's step through the
    /// hero's ability, the gesture result, damage and heal, passive hooks, buffs, poison, stun,
    /// rage and specials. Hero ids are indexes into the hero list, shared with the abilities.
    /// </summary>
    public class BattleGenerator : IBattleGenerator
    {
        private const string LogTag = "BattleGenerator";
        /// <summary>
        /// Each side's rage runs from 0 up to this value, and a full bar allows a special.
        /// </summary>
        private const float MaxRage = 100f;
        private const string DefaultAttack = "attack";

        public event Action<int, bool> onCreateSpecialTurn;
        public event Action<bool, float, string> onRageChanged;
        public event Action onHeroesOrderChange;
        public event Action<BattleStep> onPreAttack;
        public event Action<BattleStep> onPostAttack;
        public event Action<int, Damage> onAdditionalDamage;

        private readonly ILog _log;
        private readonly ModificationLibrary _modificationLibrary;
        private readonly List<GOHero> _heroes = new List<GOHero>();
        private readonly List<HeroTurnMeta> _turnOrder = new List<HeroTurnMeta>();
        /// <summary>
        /// Heroes whose passive beforeBattle has already run, so later segments prepare only
        /// newcomers.
        /// </summary>
        private readonly HashSet<GOHero> _preparedHeroes = new HashSet<GOHero>();
        private IBattleParameters _parameters;
        private IBattleModel _battleModel;
        private RandomWithChance _rnd;
        private HeroAbilityFactory _abilityFactory;
        private IBattleGeneratorAI _ai;
        private ModificationData _modificationData;
        private bool _isUseRage;
        private bool _isUsePassiveAbilities;
        private bool _isFatality;
        private float _playerRage;
        private float _enemyRage;

        /// <summary>
        /// Set by getNextStep for an attack waiting on its gesture; cleared by getStepResult,
        /// tryFatality, turnEnd or the next getNextStep.
        /// </summary>
        private IHeroAbility _pendingAbility;
        private SequenceType _pendingType;
        /// <summary>
        /// Ability data of a waiting free attack; null while a normal attack waits.
        /// </summary>
        private GOHeroAbility _pendingFreeAttack;
        private BattleStep _currentStep;
        /// <summary>
        /// A rolled fatality, which the next getNextStep plays before reading the turn order.
        /// </summary>
        private BattleStep _fatalityStep;
        /// <summary>
        /// True after the hero survives a poison step, so turnEnd keeps its turn at the front and
        /// the hero acts next.
        /// </summary>
        private bool _poisonStepSurvived;

        public BattleGenerator(ILog log, ISimpleDiskStorage simpleStorage)
        {
            _log = log;
            _modificationLibrary = new ModificationLibrary(log, simpleStorage);
        }

        public float attackProbability { get; private set; }
        public int prevPoisonedHeroId { get; private set; }
        public IModification modification { get; private set; }
        /// <summary>
        /// Running totals: damage enemies took on the player's turns, damage the player's heroes
        /// took, and healing they received.
        /// </summary>
        public float dmg { get; private set; }
        public float dmg_taken { get; private set; }
        public float heal { get; private set; }
        public int getTurnId { get; private set; }

        public void init(IBattleParameters battleParams, IBattleModel battleModel, RandomWithChance rnd, bool isUseRage, bool isUsePassiveAbilities, string modifier)
        {
            _parameters = battleParams;
            _battleModel = battleModel;
            _rnd = rnd;
            _isUseRage = isUseRage;
            _isUsePassiveAbilities = isUsePassiveAbilities;
            _abilityFactory = new HeroAbilityFactory(_log, rnd);
            _ai = new BattleGeneratorAI();
            _ai.init(rnd, battleParams, _abilityFactory);
            modification = null;
            if (!string.IsNullOrEmpty(modifier))
            {
                modification = new ModificationFactory(_log).getModification(modifier);
                _modificationData = _modificationLibrary.itemById(modifier);
            }
            // An empty modifier, or one the factory does not know, leaves a plain Modification, so
            // later calls never meet null.
            if (modification == null)
                modification = new Modification(_log);
            getTurnId = 1;
            prevPoisonedHeroId = -1;
        }

        public void shutdown()
        {
            _ai.shutdown();
            _heroes.Clear();
            _turnOrder.Clear();
            _preparedHeroes.Clear();
        }

        public void addHero(GOHero hero)
        {
            _heroes.Add(hero);
        }

        public void removeAllHeroes()
        {
            _heroes.Clear();
        }

        /// <summary>
        /// Heroes new to the battle get their passive abilities and the modification once.
        /// </summary>
        public void prepareNewBattleSegment()
        {
            // Only heroes added since the last segment get their passive beforeBattle and are
            // passed to the modification's init.
            List<GOHero> newHeroes = _heroes.FindAll(hero => !_preparedHeroes.Contains(hero));
            foreach (GOHero hero in newHeroes)
            {
                _preparedHeroes.Add(hero);
                foreach (KeyValuePair<IHeroAbility, GOHeroAbility> pair in passiveAbilities(hero))
                    pair.Key.beforeBattle();
            }
            modification.init(newHeroes, _modificationData);
            modification.beforeBattle();
            // Clearing the order and the pending state makes the next getNextStep sort the living
            // heroes afresh.
            _turnOrder.Clear();
            _currentStep = null;
            _pendingAbility = null;
            _fatalityStep = null;
            prevPoisonedHeroId = -1;
        }

        public void initialSortHeroes()
        {
            _turnOrder.Clear();
            List<int> ids = new List<int>();
            // Dead heroes get no turn, and each living one starts with an Attack turn. Higher
            // initiative goes first: heroes 0, 1, 2 with initiative 5, 8, 5 give the order 1, 0,
            // 2.
            for (int i = 0; i < _heroes.Count; i++)
                if (_heroes[i].IsLive)
                    ids.Add(i);
            // A stable sort, so heroes of equal initiative keep their list order.
            ids.Sort((a, b) => initiative(_heroes[b]) != initiative(_heroes[a]) ? initiative(_heroes[b]).CompareTo(initiative(_heroes[a])) : a.CompareTo(b));
            foreach (int id in ids)
                _turnOrder.Add(new HeroTurnMeta { heroId = id, abilityType = AbilityType.Attack });
        }

        public void insertHeroTurn(int position, HeroTurnMeta turnMeta)
        {
            // The position is clamped to the list: -3 becomes 0, and 10 in a four-turn order
            // appends. Position 1 places the turn right after the acting one.
            _turnOrder.Insert(Math.Min(Math.Max(position, 0), _turnOrder.Count), turnMeta);
            if (onHeroesOrderChange != null)
                onHeroesOrderChange();
        }

        public HeroTurnMeta[] getTurnOrder()
        {
            return _turnOrder.ToArray();
        }

        public void setNextEnemy(GOHero enemy)
        {
            _ai.setNextEnemy(enemy);
        }

        public void setAttackProbability(float newValue)
        {
            attackProbability = newValue;
            _ai.setAttackProbability(newValue);
        }

        public void setFatality(bool fatality)
        {
            _isFatality = fatality;
        }

        public int getAITactic(int tacticsCount, bool isPlayer)
        {
            return _ai.getTactic(tacticsCount, isPlayer);
        }

        #region steps

        /// <summary>
        /// Builds the step of the hero first in the turn order: a stun or poison step first when
        /// the hero has one, else its turn. Attacks and free attacks wait for getStepResult.
        /// </summary>
        public BattleStep getNextStep()
        {
            _pendingAbility = null;
            _poisonStepSurvived = false;
            if (_fatalityStep != null)
            {
                // A pending fatality is applied without reading or changing the turn order.
                _currentStep = applyStep(_fatalityStep, false);
                _fatalityStep = null;
                return _currentStep;
            }
            dropInterruptedTurns();
            // An empty order, such as the one left by prepareNewBattleSegment, is refilled by
            // sorting.
            if (_turnOrder.Count == 0)
                initialSortHeroes();
            HeroTurnMeta meta = _turnOrder[0];
            GOHero hero = _heroes[meta.heroId];
            bool isPlayer = hero.Side == HeroSide.Player;

            // Stun costs a single turn: every stun buff is removed and a stun step replaces the
            // action. Turns that cannot be interrupted ignore the stun.
            if (hero.HeroBuffs.Stun && !meta.cannotBeInterapt)
            {
                for (int i = hero.HeroBuffs.Count - 1; i >= 0; i--)
                    if (hero.HeroBuffs[i].Stun)
                        hero.HeroBuffs.removeBuff(hero.HeroBuffs[i]);
                _currentStep = singleHeroStep(meta.heroId, isPlayer ? SequenceType.Stun : SequenceType.StunDefend);
                return _currentStep;
            }

            // Poison hits once per turn. prevPoisonedHeroId marks a hero already hit, so after a
            // survived poison step the next call goes on to the hero's action.
            if (hero.HeroBuffs.Poisoned && prevPoisonedHeroId != meta.heroId)
                return _currentStep = poisonStep(meta.heroId, hero);

            GOHeroAbility abilityData = _ai.getHeroAbility(hero, meta.abilityType);
            // An attack turn without an ability falls back to the basic attack. Other turn types
            // without one get an empty step and an error log.
            if (abilityData == null && meta.abilityType == AbilityType.Attack)
                abilityData = new GOHeroAbility { AbilityName = DefaultAttack, AbilityType = AbilityType.Attack };
            IHeroAbility ability = abilityData == null ? null : setUp(abilityData, hero);
            if (ability == null)
            {
                _log.LogErrorFormat(LogTag, "No ability {0} for hero {1}", meta.abilityType, hero.HeroName);
                _currentStep = singleHeroStep(meta.heroId, isPlayer ? SequenceType.AttackPlayer : SequenceType.AttackEnemy);
                return _currentStep;
            }

            BattleStep step = ability.turn();
            if (meta.abilityType == AbilityType.Attack || meta.abilityType == AbilityType.FreeAttack)
            {
                bool isFree = meta.abilityType == AbilityType.FreeAttack;
                if (isFree)
                    step.PassiveAbility = abilityData;
                SequenceType type = step.ActionType;
                // An attack whose first phase already failed is applied at once. Otherwise no
                // damage is dealt yet, and the step shows the waiting type by the attacker's side:
                // Hit or Defend, FreeAttack or FreeDefend.
                if (type != SequenceType.DamageCauseFailure && type != SequenceType.DamageCauseFailurePve)
                {
                    _pendingAbility = ability;
                    _pendingFreeAttack = isFree ? abilityData : null;
                    _pendingType = isFree ? (isPlayer ? SequenceType.FreeAttack : SequenceType.FreeDefend) : (isPlayer ? SequenceType.Hit : SequenceType.Defend);
                    step.ActionType = _pendingType;
                    return _currentStep = step;
                }
                return _currentStep = applyStep(step, false);
            }
            if (meta.abilityType == AbilityType.Passive)
                step.PassiveAbility = abilityData;
            // Active and passive turns resolve completely in this call.
            return _currentStep = applyStep(step, false);
        }

        /// <summary>
        /// Finishes the waiting attack with the gesture result (0..1); without one the current
        /// step stands.
        /// </summary>
        public BattleStep getStepResult(float result)
        {
            // With no attack waiting, as on a second call or after a fatality, the current step
            // comes back unchanged.
            if (_pendingAbility == null)
                return _currentStep;
            IHeroAbility ability = _pendingAbility;
            _pendingAbility = null;
            // The attack's tactic, which the player picks while the attack waits for its gesture, acts before its damage.
            if (_pendingFreeAttack == null && onPreAttack != null)
                onPreAttack(_currentStep);
            // The gesture result goes into the ability's second phase, which builds the step that
            // deals damage.
            BattleStep step = ability.turnContinued(result);
            if (_pendingFreeAttack != null)
            {
                BattleStepHero defender = Array.Find(step.Heroes, hero => hero.Role == HeroRole.Defender);
                bool dodged = step.ActionType == SequenceType.DamageCauseFailure || step.ActionType == SequenceType.DamageCauseFailurePve;
                // A dodged free attack shows Dodge when the defender is the player's and
                // DodgeDefend otherwise; a hit keeps FreeAttack or FreeDefend.
                step.ActionType = dodged ? (defender != null && defender.Side == HeroSide.Player ? SequenceType.Dodge : SequenceType.DodgeDefend) : _pendingType;
                step.SpecialName = BattleStep.FreeAttackName;
                step.PassiveAbility = _pendingFreeAttack;
            }
            else
            {
                step.ActionType = _pendingType;
                if (onPostAttack != null)
                    onPostAttack(step);
            }
            _currentStep = applyStep(step, true);
            // Only the player's normal attacks earn gesture rage: qteRage 20 with result 0.75
            // gives 15 before coefficients.
            if (_isUseRage && _pendingFreeAttack == null && step.Heroes[0].Side == HeroSide.Player)
                addRage(HeroSide.Player, _parameters.parameters.qteRage * result, step);
            // Free attacks come only from normal attacks with a result of at least 0.5, so free
            // attacks never chain.
            if (_pendingFreeAttack == null && result >= 0.5f)
                tryInsertFreeAttack(step);
            return _currentStep;
        }

        /// <summary>
        /// A player attack on the last living enemy may end in a fatality, which the next step
        /// then plays; the same roll is kept until then.
        /// </summary>
        public BattleStep tryFatality()
        {
            if (_fatalityStep != null)
                return _fatalityStep;
            // Only the player's normal attack can become a fatality, since Hit is the player's
            // waiting type.
            if (!_isFatality || _pendingAbility == null || _pendingType != SequenceType.Hit)
                return null;
            BattleStepHero attacker = _currentStep.Heroes[0];
            BattleStepHero defender = Array.Find(_currentStep.Heroes, hero => hero.Role == HeroRole.Defender);
            if (defender == null || !_heroes[attacker.Id].FatalityEnabled)
                return null;
            // Needs exactly one living enemy and a successful fatalityChance roll.
            if (_heroes.FindAll(hero => hero.Side == HeroSide.Enemy && hero.IsLive).Count != 1 || !_rnd.isChanceSuccess(_parameters.parameters.fatalityChance))
                return null;
            Damage damage = new Damage();
            // The damage equals the defender's current health at the time of the roll.
            damage.addDamage("Fatality", _heroes[defender.Id].CurrentHealth, DamageType.Base);
            _fatalityStep = new BattleStep
            {
                Heroes = new[]
                {
                    new BattleStepHero(_log, attacker.Id, HeroRole.Attacker, attacker.Side),
                    new BattleStepHero(_log, defender.Id, HeroRole.Defender, defender.Side) { Damage = damage }
                },
                SpecialName = BattleStep.AttackName,
                ActionType = SequenceType.Fatality
            };
            // Dropping the waiting attack stops getStepResult from dealing the attack's normal
            // damage.
            _pendingAbility = null;
            return _fatalityStep;
        }

        /// <summary>
        /// Plays the rest of the battle with automatic gesture results; true when the player wins.
        /// </summary>
        public bool getBattleResult()
        {
            // The guard caps the run at 10000 iterations. When a segment is finished, the model
            // moves on and the heroes are re-sorted instead of taking a step.
            for (int guard = 0; guard < 10000 && !_battleModel.isBattleComplete; guard++)
            {
                if (_battleModel.isBattleSegmentComplete)
                {
                    _battleModel.startNextBattleSegment();
                    initialSortHeroes();
                    continue;
                }
                getNextStep();
                // Rolled gestures are all or nothing: success gives 1 and failure 0.4, which is
                // below the 0.5 a free attack needs.
                if (_pendingAbility != null)
                    getStepResult(_rnd.isChanceSuccess(autoQTEChance()) ? 1f : 0.4f);
                turnEnd();
            }
            return _battleModel.isWin == true;
        }

        /// <summary>
        /// Ends the turn of the first hero in the order: an attack turn goes to the back, inserted
        /// turns are dropped; the hero's buffs count down and passive poison hits.
        /// </summary>
        public void turnEnd()
        {
            _pendingAbility = null;
            // After a survived poison step the turn does not end, so the same hero takes its real
            // action next.
            if (_poisonStepSurvived)
            {
                _poisonStepSurvived = false;
                return;
            }
            if (_turnOrder.Count == 0)
                return;
            HeroTurnMeta meta = _turnOrder[0];
            _turnOrder.RemoveAt(0);
            GOHero hero = _heroes[meta.heroId];
            // Attack turns of living heroes go to the back for the next round; Active, FreeAttack
            // and Passive turns are used up.
            if (meta.abilityType == AbilityType.Attack && hero.IsLive)
                _turnOrder.Add(meta);

            // Rounds count down only for the hero whose turn ended, so they measure that hero's
            // own turns; infinite buffs never expire.
            for (int i = hero.HeroBuffs.Count - 1; i >= 0; i--)
                if (!hero.HeroBuffs[i].IsInfinite)
                    hero.HeroBuffs[i].Rounds--;
            passivePoison(meta.heroId, hero);
            updateBuffs();
            prevPoisonedHeroId = -1;
            getTurnId++;
            // The AI spends the enemy's rage as soon as the bar is full.
            if (_isUseRage && _enemyRage >= MaxRage)
                useRageOfAI(HeroSide.Enemy);
            // An auto battle spends the player's full rage as the enemy's.
            if (_isUseRage && _battleModel.isAutoBattle && _playerRage >= MaxRage)
                useRageOfAI(HeroSide.Player);
            dropInterruptedTurns();
            if (onHeroesOrderChange != null)
                onHeroesOrderChange();
        }

        /// <summary>
        /// Drops buffs whose time is up and those whose giver died.
        /// </summary>
        public void updateBuffs()
        {
            foreach (GOHero hero in _heroes)
            {
                // Walking backwards keeps the indexes valid while buffs are removed.
                for (int i = hero.HeroBuffs.Count - 1; i >= 0; i--)
                {
                    GOHeroBuff buff = hero.HeroBuffs[i];
                    if ((!buff.IsInfinite && buff.Rounds <= 0) || (buff.RemoveOnBufferDeath && buff.Buffer != null && !buff.Buffer.IsLive))
                        hero.HeroBuffs.removeBuff(buff);
                }
            }
        }

        #endregion

        #region rage and specials

        public void useRage(int heroId)
        {
            GOHero hero = _heroes[heroId];
            // Needs a full bar, a living and unstunned hero, and no Active turn for that hero
            // already queued.
            if (_playerRage < MaxRage || !hero.IsLive || hero.HeroBuffs.Stun
                || _turnOrder.Exists(turn => turn.heroId == heroId && turn.abilityType == AbilityType.Active))
                return;
            _playerRage = 0;
            rageChanged(true);
            activateHeroAbility(heroId, HeroSide.Player);
        }

        /// <summary>
        /// The side's full rage goes on the special of a hero that the AI picks.
        /// </summary>
        private void useRageOfAI(HeroSide side)
        {
            // The AI chooses among the side's heroes, given the other side as opponents. Player
            // rage still goes through useRage and its checks.
            GOHero special = _ai.getHeroWithSpecial(_heroes.FindAll(h => h.Side == side).ToArray(), _heroes.FindAll(h => h.Side != side).ToArray());
            if (special == null)
                return;
            if (side == HeroSide.Player)
                useRage(_heroes.IndexOf(special));
            else
            {
                _enemyRage = 0;
                activateHeroAbility(_heroes.IndexOf(special), HeroSide.Enemy);
            }
        }

        public float getPlayerRage()
        {
            return _playerRage;
        }

        public string getPlayerRageDescription()
        {
            // The value is truncated, so 57.8 rage shows as 57/100.
            return string.Format("{0}/{1}", (int)_playerRage, (int)MaxRage);
        }

        public void addRageToSide(HeroSide side, float rageValue)
        {
            // Clamped to 0..100: 90 plus 25 gives 100, and a negative value can drain the bar to
            // 0.
            if (side == HeroSide.Player)
                _playerRage = Math.Min(MaxRage, Math.Max(0, _playerRage + rageValue));
            else
                _enemyRage = Math.Min(MaxRage, Math.Max(0, _enemyRage + rageValue));
            // The battle screen's bar is the player's.
            if (side == HeroSide.Player)
                rageChanged(true);
        }

        /// <summary>
        /// Queues the hero's active ability right after the current turn.
        /// </summary>
        public void activateHeroAbility(int heroId, HeroSide side)
        {
            GOHero hero = _heroes[heroId];
            // The hero must be alive, on the given side and hold an active ability. Position 1
            // makes the special the next turn.
            if (!hero.IsLive || hero.Side != side || _ai.getHeroAbility(hero, AbilityType.Active) == null)
                return;
            insertHeroTurn(1, new HeroTurnMeta { heroId = heroId, abilityType = AbilityType.Active });
            if (onCreateSpecialTurn != null)
                onCreateSpecialTurn(heroId, true);
        }

        private void rageChanged(bool isPlayer)
        {
            // Only the player's rage carries a description; the enemy's passes an empty string.
            if (onRageChanged != null)
                onRageChanged(isPlayer, isPlayer ? _playerRage : _enemyRage, isPlayer ? getPlayerRageDescription() : string.Empty);
        }

        /// <summary>
        /// Rage grows by the given value times the side's rage coefficients.
        /// </summary>
        private void addRage(HeroSide side, float value, BattleStep step)
        {
            if (value <= 0)
                return;
            // The coefficient is 1 plus the AdditionalRageCoef of every living hero on the side:
            // 0.1 and 0.2 give 1.3, so 10 rage becomes 13.
            float coef = 1;
            foreach (GOHero hero in _heroes)
                if (hero.Side == side && hero.IsLive)
                    coef += hero.HeroBuffs.AdditionalRageCoef;
            addRageToSide(side, value * coef);
            if (side == HeroSide.Player)
                step.IsRageChange = true;
        }

        #endregion

        #region helpers

        private float initiative(GOHero hero)
        {
            float result = hero.BaseInitiative;
            for (int i = 0; i < hero.HeroBuffs.Count; i++)
                result += hero.HeroBuffs[i].InitiativeMod;
            return result;
        }

        private IHeroAbility setUp(GOHeroAbility abilityData, GOHero hero)
        {
            // An unknown name gives null; a known ability is set up with the hero, all heroes, its
            // data, the AI and this generator.
            IHeroAbility ability = _abilityFactory.getAbility(abilityData.AbilityName);
            if (ability != null)
                ability.setUp(hero, _heroes, abilityData, _ai, this);
            return ability;
        }

        /// <summary>
        /// The hero's passive and faction abilities, each set up for the hero.
        /// </summary>
        private List<KeyValuePair<IHeroAbility, GOHeroAbility>> passiveAbilities(GOHero hero)
        {
            var result = new List<KeyValuePair<IHeroAbility, GOHeroAbility>>();
            if (!_isUsePassiveAbilities)
                return result;
            // Only Passive and Faction abilities count. They are set up again on each call, and
            // none count when passive abilities are off.
            foreach (GOHeroAbility data in hero.HeroAbilities)
            {
                if (data.AbilityType != AbilityType.Passive && data.AbilityType != AbilityType.Faction)
                    continue;
                IHeroAbility ability = setUp(data, hero);
                if (ability != null)
                    result.Add(new KeyValuePair<IHeroAbility, GOHeroAbility>(ability, data));
            }
            return result;
        }

        /// <summary>
        /// Runs the passive hooks of every hero in the step, then deals its damage and heal, then
        /// the after-damage hooks; ends the segment when one side has no living hero.
        /// </summary>
        private BattleStep applyStep(BattleStep step, bool isContinue)
        {
            for (int i = 0; i < step.Heroes.Length; i++)
            {
                BattleStepHero stepHero = step.Heroes[i];
                // Each hook may return a replacement step, which the next hook receives.
                // isContinue picks the hooks for an attack's second phase.
                foreach (var pair in passiveAbilities(_heroes[stepHero.Id]))
                    step = isContinue ? pair.Key.turnContinueCorrectBeforeDamage(step, stepHero.Role) : pair.Key.turnCorrectBeforeDamage(step, stepHero.Role);
            }
            // The first hero's side counts as the acting side for the totals and for rage.
            HeroSide turnSide = step.Heroes.Length > 0 ? step.Heroes[0].Side : HeroSide.Player;
            for (int i = 0; i < step.Heroes.Length; i++)
            {
                BattleStepHero stepHero = step.Heroes[i];
                GOHero hero = _heroes[stepHero.Id];
                float damage = stepHero.Damage != null ? stepHero.Damage.fullDamage : 0;
                if (damage > 0)
                {
                    hero.CurrentHealth -= damage;
                    if (hero.Side == HeroSide.Player)
                        dmg_taken += damage;
                    else if (turnSide == HeroSide.Player)
                        dmg += damage;
                    // The defending side gains rage in proportion to the share of max health it
                    // lost: factor 0.5, 200 damage and 1000 max health give 10. Max(1, …) keeps a
                    // zero max health from dividing by zero.
                    if (_isUseRage && hero.Side != turnSide)
                        addRage(hero.Side, _parameters.parameters.rageDamageFactor * damage / Math.Max(1f, hero.BaseMaxHealth) * MaxRage, step);
                }
                // Heroes already dead get no healing, so a heal in the same step cannot revive
                // them.
                if (stepHero.Heal > 0 && hero.IsLive)
                {
                    hero.CurrentHealth += stepHero.Heal;
                    if (hero.Side == HeroSide.Player)
                        heal += stepHero.Heal;
                }
                if (!hero.IsLive)
                    stepHero.IsDead = true;
            }
            for (int i = 0; i < step.Heroes.Length; i++)
            {
                BattleStepHero stepHero = step.Heroes[i];
                foreach (var pair in passiveAbilities(_heroes[stepHero.Id]))
                    step = isContinue ? pair.Key.turnContinueCorrectAfterDamage(step, stepHero.Role) : pair.Key.turnCorrectAfterDamage(step, stepHero.Role);
            }
            // The acting side earns attackRage for any step that dealt damage.
            if (_isUseRage && step.Heroes.Length > 0 && step.isStepWithDamage)
                addRage(turnSide, _parameters.parameters.attackRage, step);
            checkSegmentEnd();
            return step;
        }

        private void checkSegmentEnd()
        {
            // Enemies are checked first, so the player wins when both sides fall in one step.
            // While both sides stand, isWin is left as it is.
            if (!_heroes.Exists(hero => hero.Side == HeroSide.Enemy && hero.IsLive))
                _battleModel.isWin = true;
            else if (!_heroes.Exists(hero => hero.Side == HeroSide.Player && hero.IsLive))
                _battleModel.isWin = false;
        }

        private BattleStep singleHeroStep(int heroId, SequenceType type)
        {
            return new BattleStep
            {
                Heroes = new[] { new BattleStepHero(_log, heroId, HeroRole.Attacker, _heroes[heroId].Side) },
                ActionType = type
            };
        }

        /// <summary>
        /// The poison of the hero's poisoned buffs hits at the start of its turn; a survivor then
        /// takes its turn.
        /// </summary>
        private BattleStep poisonStep(int heroId, GOHero hero)
        {
            Damage damage = new Damage();
            for (int i = 0; i < hero.HeroBuffs.Count; i++)
                if (hero.HeroBuffs[i].Poisoned)
                    damage.addDamage(hero.HeroBuffs[i].BuffName, hero.HeroBuffs[i].PoisonDamage, DamageType.Base);
            bool isPlayer = hero.Side == HeroSide.Player;
            // Death is predicted before damage to choose the death sequence type; eternal heroes
            // never get it.
            bool dies = hero.CurrentHealth - damage.fullDamage <= 0 && !hero.IsEternal;
            BattleStep step = singleHeroStep(heroId, isPlayer ? (dies ? SequenceType.PoisonDeath : SequenceType.Poison) : (dies ? SequenceType.PoisonDefendDeath : SequenceType.PoisonDefend));
            step.Heroes[0].Damage = damage;
            prevPoisonedHeroId = heroId;
            step = applyStep(step, false);
            // Recorded so turnEnd keeps a survivor's turn; a dead hero's turn ends normally.
            _poisonStepSurvived = hero.IsLive;
            return step;
        }

        private void passivePoison(int heroId, GOHero hero)
        {
            if (!hero.IsLive)
                return;
            Damage damage = new Damage();
            for (int i = 0; i < hero.HeroBuffs.Count; i++)
                if (hero.HeroBuffs[i].PoisonedPassive)
                    damage.addDamage(hero.HeroBuffs[i].BuffName, hero.HeroBuffs[i].PoisonDamage, DamageType.Modification);
            // Passive poison bypasses applyStep. It runs no hooks and adds no rage; it changes
            // only health, the damage-taken total, the event and the segment check.
            if (damage.fullDamage <= 0)
                return;
            hero.CurrentHealth -= damage.fullDamage;
            if (hero.Side == HeroSide.Player)
                dmg_taken += damage.fullDamage;
            if (onAdditionalDamage != null)
                onAdditionalDamage(heroId, damage);
            checkSegmentEnd();
        }

        /// <summary>
        /// After a good attack on a survivor, a hero with a free attack gets it next with the
        /// chance its abilities give.
        /// </summary>
        private void tryInsertFreeAttack(BattleStep step)
        {
            int heroId = step.Heroes[0].Id;
            GOHero hero = _heroes[heroId];
            BattleStepHero defender = Array.Find(step.Heroes, h => h.Role == HeroRole.Defender);
            if (defender == null || !_heroes[defender.Id].IsLive || !hero.IsLive || _ai.getHeroAbility(hero, AbilityType.FreeAttack) == null)
                return;
            float chance = 0;
            // The chance is the sum over all of the hero's abilities: 0.1 and 0.15 give 0.25.
            foreach (GOHeroAbility ability in hero.HeroAbilities)
                chance += ability.additional_freeattack_chance;
            // At position 1, the free attack follows once turnEnd removes the current turn.
            if (chance > 0 && _rnd.isChanceSuccess(chance))
                insertHeroTurn(1, new HeroTurnMeta { heroId = heroId, abilityType = AbilityType.FreeAttack });
        }

        /// <summary>
        /// Turns of dead heroes leave the order unless they cannot be interrupted.
        /// </summary>
        private void dropInterruptedTurns()
        {
            // Runs before each step and again at the end of each turn.
            _turnOrder.RemoveAll(turn => !turn.cannotBeInterapt && !_heroes[turn.heroId].IsLive);
        }

        private float autoQTEChance()
        {
            BattleParametersData p = _parameters.parameters;
            // Treats attackProbability as a percentage between the gesture chance bounds: bounds
            // 0.3 and 0.9 with 50 give 0.6.
            return attackProbability / 100f * (p.QTEmaxChance - p.QTEminChance) + p.QTEminChance;
        }

        #endregion
    }
}
