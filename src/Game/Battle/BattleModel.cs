/*
 * Holds the state of one battle: the heroes in play, the queue of enemy packs fought one after
 * another, tactics and the result record. init stores settings, sets up the generator and applies
 * buffs. startNextBattleSegment must run before steps are made, since it brings in the next pack
 * and refills the generator. generateNextBattleStep and generateNextBattleStepWithQTE get steps
 * from the generator. Whenever the battle counts as complete they write the outcome into the
 * shared BattleResult through battleFinish. The generator calls back into this model before and
 * after attacks so the chosen tactic can act.
 */
using Data;
using UnityEngine;
using System.Collections.Generic;
using Data.Battle;
using System;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Quest;
using Game.Stat;
using Game.Battle.Generator;
using Game.Mission;
using Core;

namespace Game.Battle
{
	public class BattleModel : IBattleModel
	{
		protected const string LogTag = "BattleModel";

		private const string BattleParametersPath = "battle_parameters.json";

		protected readonly ILog _log;
		protected readonly IGameModel _gameModel;
		protected readonly IGOHeroFactory _heroFactory;
		protected readonly IEventDispatcher _eventDispatcher;
		protected readonly IStatDataAggregator _statDataAggregator;
		protected readonly IPseudorandomTable _pseudorandomTable;
		protected readonly ISimpleLibrary<BattleTactic> _tacticLibrary;
		protected readonly IBattleParameters _battleParameters;

		public event Action onBattleStarted;
		public event Action onBattleDataReceived;

		public BattleStep currentStep { get; set; }
		public IBattleParameters battleParameters { get { return _battleParameters; } }
		public IBattleGenerator battleGenerator { get; private set; }

		private int _currentBattleStepId;
		private int _primaryPacksCount;
		private List<int> _lastEnemiesSet;
		private Tactic _currentTactic;
		/// <summary>
		/// Enemy packs still to fight, in the order given to init; each segment takes one from the
		/// front.
		/// </summary>
		private Queue<HeroesPack> _enemiesPack = new Queue<HeroesPack>();
		/// <summary>
		/// Every hero ever brought into the battle. Heroes from earlier packs are never removed, so
		/// an index stays valid for the whole battle and serves as the hero id.
		/// </summary>
		private List<GOHero> _currentHeroes = new List<GOHero>();
		private List<BattleTacticExtension> _playerTactics = new List<BattleTacticExtension>();
		private List<BattleTacticExtension> _aiTactics = new List<BattleTacticExtension>();
		private BattleSettings _battleSettings;
		private BattleResult _battleResult;
		private RandomWithChance rnd { get; set; }
		private string _modifier;
		private bool _isAutoBattle;

		public BattleModel(ILog log,
		                   IBattleParameters battleParameters,
		                   IGameModel gameModel,
		                   IGOHeroFactory heroFactory,
		                   IEventDispatcher eventDispatcher,
		                   IStatDataAggregator statDataAggregator,
		                   IPseudorandomTable pseudorandomTable,
		                   ISimpleLibrary<BattleTactic> tacticLibrary)
		{
			_log = log;
			_gameModel = gameModel;
			_heroFactory = heroFactory;
			_eventDispatcher = eventDispatcher;
			_statDataAggregator = statDataAggregator;
			_pseudorandomTable = pseudorandomTable;
			_tacticLibrary = tacticLibrary;
			_battleParameters = battleParameters;
			rnd = new RandomWithChance(DateTime.Now.Millisecond);
		}

		public bool? isWin { get; set; }
		public virtual string generalBattleId { get; protected set; }
		public virtual string particularBattleId { get; protected set; }
		public virtual string battleArena { get { return "Ship"; } }
		public string modifier { get { return _modifier; } }
		public bool isBattleSegmentComplete { get { return isWin != null; } }
		/// <summary>
		/// Complete means the current segment has a result and either no packs are left or the
		/// segment was lost. Winning with packs still queued leaves the battle open for the next
		/// segment.
		/// </summary>
		public bool isBattleComplete { get { return isBattleSegmentComplete && (_enemiesPack.Count == 0 || (isWin != null && isWin == false)); } }
		public bool isAutoBattle { get { return _isAutoBattle; } }
		public int prevPoisonedHeroId {
			get { return battleGenerator.prevPoisonedHeroId; }
		}

		public void init(BattleFlowParameters parameters,
		                 BattleSettings battleSettings,
		                 IBattleGenerator battleGenerator,
		                 BattleResult result,
		                 bool isAutobattle,
		                 string modifier,
		                 Dictionary<string,float> playerBuffs,
		                 Dictionary<string, float> enemiesBuff,
		                 GOHero[] heroes,
		                 HeroesPack[] enemies)
		{
			_battleSettings = battleSettings;
			_isAutoBattle = isAutobattle;
			_modifier = modifier;
			_battleResult = result;
			this.battleGenerator = battleGenerator;
			// The same rnd is passed to the generator, so the model and the generator draw from
			// one random sequence.
			this.battleGenerator.init(_battleParameters, this, rnd, parameters.isRageEnabled, parameters.isPassiveAbilitiesAvailable, modifier);
			// These handlers let tactics act on each attack step; see preAttackTactic and
			// postAttackTactic.
			this.battleGenerator.onPreAttack += preAttackTactic;
			this.battleGenerator.onPostAttack += postAttackTactic;
				
			_currentHeroes.AddRange(heroes);
			
			for (int i = 0; i < heroes.Length; i++)
			{
				// Each hero gets its own dodge randomizer, picked from the pseudorandom table with
				// a draw from 0 to 99.
				heroes[i].dodgeRandom = _pseudorandomTable.getRandomizer (rnd.Next (100));
				foreach (KeyValuePair<string,float> buff in playerBuffs)
				{
					setBuff(heroes[i], buff.Key, buff.Value);
				}
			}

			for (int i = 0; i < enemies.Length; i++)
			{
				_enemiesPack.Enqueue(enemies[i]);
				for (int j = 0; j < enemies[i].heroes.Length; j++)
				{
					foreach (KeyValuePair<string,float> buff in enemiesBuff)
					{
						setBuff(enemies[i].heroes[j], buff.Key, buff.Value);
					}
				}
			}
			// The starting pack count is kept because the queue shrinks; getKilledSet and
			// getCurrentSet count progress from it.
			_primaryPacksCount = enemies.Length;
		}

		public void shutdown()
		{
			battleGenerator.shutdown();
		}

		/// <summary>
		/// Builds a permanent, hidden, passive buff. Only three names set a stat; any other name
		/// adds a buff that changes nothing.
		/// </summary>
		private void setBuff(GOHero hero, string buffName, float buffValue)
		{
			GOHeroBuff buff = new GOHeroBuff ();
			buff.IsInfinite = true;
			buff.BuffType = BuffType.Buff;
			buff.BuffAbilityType = AbilityType.Passive;
			buff.BuffName = buffName;
			buff.ShowInInterface = false;
			buff.RemoveOnBufferDeath = false;
			buff.IsActive = true;
			switch (buffName) {
                case "hero_crit":
                    buff.CritChanceMod = buffValue;
                    break;
                case "hero_hp":
                    // Health is raised at once as well as recorded: base max 1000 with value 0.2
                    // gives 200 extra, max 1200, and current health is reset to 1200.
                    buff.AdditionalHealth = hero.BaseMaxHealth * buffValue;
                    hero.BaseMaxHealth += buff.AdditionalHealth;
                    hero.CurrentHealth = hero.BaseMaxHealth;
                    break;
                case "hero_dmg":
                    buff.DamageCoef = buffValue;
                    break;
            }
            hero.HeroBuffs.addBuff(buff);
        }
		
		public void initBattle()
		{
			if (_battleSettings.isUseTactics)
			{
				// Only player tactics are built here; enemy tactics depend on the pack and are
				// built per segment.
				_playerTactics = getTactics(_currentHeroes, HeroSide.Player);
			}
		}
		
		public int getKilledSet()
		{
			// isWin must already be set, since .Value throws when it is null. With 3 packs and 1
			// still queued, a win gives 3-1-0 = 2 and a loss gives 1, because the pack being
			// fought was not beaten.
			return _primaryPacksCount - _enemiesPack.Count - (isWin.Value ? 0 : 1);
		}
		
		public int getCurrentSet()
		{
			return _primaryPacksCount - _enemiesPack.Count;
		}
		
		public void startNextBattleSegment()
		{
			isWin = null;
			
			// Dequeue throws when the queue is empty, so this is only valid while packs remain.
			var nextPack = _enemiesPack.Dequeue();
			var packHeroes = nextPack.heroes;

			_lastEnemiesSet = new List<int>();
			// New heroes are appended at the end, so their ids follow the existing ones: with 3
			// heroes present and a pack of 2, the set is [3, 4].
			for (int i = 0; i < packHeroes.Length; i++)
			{
				_lastEnemiesSet.Add(_currentHeroes.Count + i);
			}
			
			_currentHeroes.AddRange(packHeroes);

			for (int i = 0; i < packHeroes.Length; i++)
			{
				packHeroes[i].dodgeRandom = _pseudorandomTable.getRandomizer (rnd.Next(100));
			}

			
			if (_battleSettings.isUseTactics)
			{
				_aiTactics.Clear();
				// Enemy tactics are rebuilt from all live enemies in the list, which now includes
				// the new pack.
				_aiTactics = getTactics(_currentHeroes, HeroSide.Enemy);
			}
			// The generator is emptied and refilled in list order, then prepared for the new
			// segment.
			battleGenerator.removeAllHeroes();
			string heroesInBattle = string.Empty;
			for (int i = 0; i < _currentHeroes.Count; i++)
			{
				battleGenerator.addHero(_currentHeroes[i]);
				heroesInBattle += String.Format ("{0} - {1} (HP:{2}, Crit Buff:{3}, Damage Buff:{4})", i, _currentHeroes [i].HeroName, _currentHeroes [i].HeroBuffs.AdditionalHealth, _currentHeroes [i].HeroBuffs.CritChanceMod, _currentHeroes [i].HeroBuffs.CritDamageCoef);
			}
			_log.LogFormat (LogTag, "Heroes in battle: {0}", heroesInBattle);

			battleGenerator.prepareNewBattleSegment();
		}
		
		public BattleStep generateNextBattleStep()
		{
            // The tactic is cleared before each step so a choice from an earlier step does not
            // carry over.
            _currentTactic = null;
            currentStep = battleGenerator.getNextStep();
            
            if (isBattleComplete)
            {
                battleFinish(isWin);
            }

            if (currentStep.ActionType == SequenceType.Defend)
			{
				// The expected block chance e comes from the generator's attack probability scaled
				// by three tuning coefficients. The timing zone bounds below are drawn from
				// UnityEngine.Random, not from rnd.
				float expectedBlockChance = (battleParameters.parameters.SuccessEVCoef1 * battleGenerator.attackProbability) / battleParameters.parameters.SuccessEVCoef2 + battleParameters.parameters.SuccessEVCoef3;
				// The lower bound is drawn from [max(2e-1,0), 2*min(1-e,e)+max(2e-1,0)]. For e =
				// 0.6 this is [0.2, 1.0]; for e = 0.3 it is [0, 0.6].
				float minTimingZone = UnityEngine.Random.Range(Mathf.Max(2f * expectedBlockChance - 1f, 0f), 2f * Mathf.Min(1f - expectedBlockChance, expectedBlockChance) + Mathf.Max(2f * expectedBlockChance - 1f, 0f));
				// With a = clamp(e-0.25, 0, 0.5), the upper bound is drawn from [a, a+0.5]. For e
				// = 0.6, a = 0.35 and the range is [0.35, 0.85].
				float maxTimingZone = UnityEngine.Random.Range(Mathf.Max(Mathf.Min(expectedBlockChance - 0.25f, 0.5f), 0f), Mathf.Max(Mathf.Min(expectedBlockChance - 0.25f, 0.5f), 0f) + 0.5f);

				// The defend step is made again with the midpoint of the two bounds as the QTE
				// result.
				currentStep = generateNextBattleStepWithQTE(0.5f * (minTimingZone + maxTimingZone));
			}
			if (currentStep.ActionType == SequenceType.FreeDefend)
            {
                var freeAttackAbility = currentStep.PassiveAbility;
                // The success chance moves linearly from the min to the max tuning value as attack
                // probability goes from 0 to 100. With min 0.2, max 0.6 and probability 50 it is
                // 0.4.
                bool isQTEWin = rnd.isChanceSuccess((battleGenerator.attackProbability / 100f * (battleParameters.parameters.QTEmaxChanceFreeAttack - battleParameters.parameters.QTEminChanceFreeAttack) + battleParameters.parameters.QTEminChanceFreeAttack));

                // A win counts as a full QTE result of 1 and a loss as 0.
                currentStep = generateNextBattleStepWithQTE(isQTEWin ? 1 : 0);

                if (isQTEWin) {
                    // The new step has no passive ability of its own, so the one saved from the
                    // original step is copied back only on a win.
                    currentStep.PassiveAbility = freeAttackAbility;
                }
                currentStep.isQTEWin = isQTEWin;
            }

            _currentBattleStepId++;

            return currentStep;
		}

		public bool isFatality()
		{
			return battleGenerator.tryFatality() != null;
		}

		/// <summary>
		/// Resolves the current step with a QTE result and finishes the battle when that result
		/// completes it.
		/// </summary>
		public BattleStep generateNextBattleStepWithQTE(float result)
		{
			currentStep = battleGenerator.getStepResult(result);

			if (isBattleComplete)
			{
				battleFinish(isWin);
			}

			return currentStep;
		}
		
		/// <summary>
		/// Resolves the whole fight in one call and then records the outcome; used where steps are
		/// not played one at a time.
		/// </summary>
		public void generateBattle()
		{
			battleGenerator.getBattleResult();
			battleFinish(isWin);
		}

		public GOHero getHero(int heroId)
		{
			// Returns null for any out-of-range id, -1 included.
			if (_currentHeroes.Count > heroId && heroId > -1)
			{
				return _currentHeroes[heroId];
			}
			return null;
		}
		
		/// <summary>
		/// Compares by reference. If the same object appeared twice the last index would be
		/// returned, and -1 is returned when it is absent.
		/// </summary>
		public int getHeroIndex(GOHero hero)
		{
			var index = -1;
			for (int i = 0; i < _currentHeroes.Count; i++)
			{
				if (ReferenceEquals(hero, _currentHeroes[i]))
				{
					index = i;
				}
			}
			return index;
		}
		
		public GOHero[] getHeroes()
		{
			return _currentHeroes.ToArray();
		}

		public GOHero[] getHeroes(HeroSide side)
		{
			return _currentHeroes.FindAll(hero => { return hero.Side == side; }).ToArray();
		}
		
		public List<int> getLastEnemiesSet()
		{
			return _lastEnemiesSet;
		}
		
		public bool isPlayerHero(int heroId)
		{
			// Unlike getHero, this indexes directly and throws for an id out of range.
			return _currentHeroes[heroId].Side == HeroSide.Player;
		}
		
		public void useAbility(int heroId)
		{
			battleGenerator.useRage(heroId);
		}

		/// <summary>
		/// Writes the outcome into the shared BattleResult. isWin must not be null, because .Value
		/// throws.
		/// </summary>
		public void battleFinish(bool? isWin)
		{
			this.isWin = isWin;
			_battleResult.heroesStamina = new Dictionary<string, float>();
			bool isTutorialComlete = _gameModel.getGlobalFlag(GlobalFlags.tutorial_finished);
			int index = 0;
			List<int> killedEnemies = new List<int>();
			for (int i = 0; i < _currentHeroes.Count; i++)
			{
				GOHero hero = _currentHeroes[i];

				if (hero.Side == HeroSide.Enemy && !hero.IsLive)
				{
					// Killed enemies are numbered among enemies only: for heroes [P, P, E,
					// E(dead), E] the list is [1].
					killedEnemies.Add(index);
				}

				if (hero.Side == HeroSide.Enemy)
				{
					index++;
				}
				
				// Stamina is recorded once per hero name. Before the tutorial flag is set every
				// player hero gets 0.
				if (hero.Side == HeroSide.Player && _battleResult.heroesStamina != null && !_battleResult.heroesStamina.ContainsKey(hero.HeroName))
				{
					_battleResult.heroesStamina.Add(hero.HeroName, isTutorialComlete ? getStaminaByHealth(hero.CurrentHealth, hero.BaseMaxHealth) * hero.HeroBuffs.StaminaReductionCoef : 0);
				}
			}

			_battleResult.isWin = isWin.Value;
			_battleResult.killedEnemies = killedEnemies.ToArray();
		}

		public BattleTacticExtension[] getTactics()
		{
			return _playerTactics.ToArray();
		}
		
		public void setTactic(int id)
		{
			// Any negative id clears the tactic. Other ids index the name-sorted list built by
			// getTactics.
			_currentTactic = id > -1 ? new Tactic(_log, this, _playerTactics[id]) : null;
		}

		public BattleTacticExtension getCurrentTactic()
		{
			if (_currentTactic == null)
			{
				return null;
			}
			return _currentTactic.getTacticData();
		}

		private void preAttackTactic(Data.Battle.BattleStep step)
		{
			// On an enemy "attack" step the generator picks an enemy tactic or -1 for none.
			if (step.turnSide == HeroSide.Enemy && step.SpecialName == "attack" &&
				step.ActionType == SequenceType.Defend && _aiTactics.Count > 0)
			{
				int resultIndex = battleGenerator.getAITactic(_aiTactics.Count, false);

				if (resultIndex > -1)
				{
					var tactic = _aiTactics[resultIndex].Tactic;
					GOHero enemy = getHero(step.Heroes[0].Id);
					// A tactic with VampireCoef entries is dropped when the step's first hero is
					// at full health.
					if (enemy != null && enemy.CurrentHealth == enemy.BaseMaxHealth && tactic.VampireCoef != null &&
						tactic.VampireCoef.Count > 0)
					{
						resultIndex = -1;
					}
				}

				_currentTactic = resultIndex > -1 ? new Tactic(_log, this, _aiTactics[resultIndex]) : null;
			}
			// In auto-battle the player's side gets the same choice on its own "attack" hits, with
			// the same full-health rule.
			if(isAutoBattle && step.turnSide == HeroSide.Player && step.SpecialName == "attack" &&
				 step.ActionType == SequenceType.Hit && _playerTactics.Count > 0)
			{
				int resultIndex = battleGenerator.getAITactic(_playerTactics.Count, true);

				if (resultIndex > -1)
				{
					var tactic = _playerTactics[resultIndex].Tactic;
					GOHero playerHero = getHero(step.Heroes[0].Id);
					if (playerHero != null && playerHero.CurrentHealth == playerHero.BaseMaxHealth && tactic.VampireCoef != null &&
						tactic.VampireCoef.Count > 0)
					{
						resultIndex = -1;
					}
				}

				_currentTactic = resultIndex > -1 ? new Tactic(_log, this, _playerTactics[resultIndex]) : null;
			}

			if (_currentTactic != null)
				_currentTactic.preAction(step);

			_log.LogFormat (LogTag, "Selected tactic: {0}", _currentTactic == null ? "None" : _currentTactic.getTacticData ().TacticName);
		}

		private void postAttackTactic(Data.Battle.BattleStep step)
		{
			if (_currentTactic != null)
				_currentTactic.postAction(step);
		}

		/// <summary>
		/// Groups the live heroes of one side by tactic name, raising the level by 1 for each extra
		/// hero with that name. Two live heroes with tactic "x" give one entry, "x" at level 2. The
		/// list is sorted by name so indices are stable for setTactic.
		/// </summary>
		private List<BattleTacticExtension> getTactics(List<GOHero> heroes, HeroSide side)
		{
			var result = new List<BattleTacticExtension>();

			for (int i = 0; i < heroes.Count; i++)
			{
				if (heroes[i].Side != side || !heroes[i].IsLive)
				{
					continue;
				}

				BattleTacticExtension battleTactic = result.Find(currentTactic => {
					return currentTactic.TacticName == heroes[i].TacticName;
				});
				if (battleTactic == null) {
					result.Add(new BattleTacticExtension(heroes[i].TacticName, _tacticLibrary.itemById(heroes[i].TacticName), 1));
				} else {
					battleTactic.Level++;
				}
			}

			result.Sort((tactic1, tactic2) => tactic1.TacticName.CompareTo(tactic2.TacticName));

			return result;
		}
		
		private float getStaminaByHealth(float currentHealth, float maxHealth)
		{
			// Returns a fixed 25 whatever health values are passed in.
			return 0.25f * 100f;
		}
	}
}
