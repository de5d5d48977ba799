/*
 * Keeps a list with one entry per hero in the library, copying owned heroes from player state and
 * making level-0 placeholders for the rest. The list stays in sync by tracking "heroes.by_id"
 * state changes, and each change raises onHeroUpdated with the old and new copies. The class also
 * answers whether a hero can be upgraded, enhanced or have its stamina skipped, and prices that
 * skip. It sends the upgrade, enhance and skip messages to the server. After each upgrade or
 * enhance reply it reports a stat event carrying the currency and experience spent.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using Data.Server.Game;
using Data.Server;
using Data.GameObjects;
using Core;
using Game;
using Game.Stat;
using Game.Quest;
using Game.Auxiliary;

namespace GameGUI.Windows.HeroCollection
{
	using Common;
	using UnityEngine;
	using Server;
    using Server.Auxiliary;

    public
	class HeroCollectionModel : ServerModel, IHeroCollectionModel
	{
		public
		HeroCollectionModel(
			IPlayerState playerState,
			ILog log,
			IServer server,
			IStat stat,
			IServerTime serverTime,
			IClientWithUI clientWithUI,
			IHeroesLibrary heroesLibrary,
			IGOHeroFactory goHeroesFactory
			) : base(log, server)
		{
			this._log = log;
			this._stat = stat;
			this._serverTime = serverTime;
			this._playerState = playerState;
			this._clientWithUI = clientWithUI;
			this._heroesLibrary = heroesLibrary;
			this._goHeroesFactory = goHeroesFactory;

            // Built before tracking starts; Dispose cancels the same tracker.
            heroes = collectAllHeroes();

			stateChangeTrack("heroes.by_id", onHeroesUpdated);
		}

        public override void Dispose()
        {
			stateChangeTrackCancel("heroes.by_id", onHeroesUpdated);
			base.Dispose();
        }
		
		const string			LogTag = "HeroCollectionModel";

		readonly ILog 			_log;
		readonly IStat			_stat;
		readonly IServerTime	_serverTime;
		readonly IPlayerState	_playerState;
		readonly IClientWithUI	_clientWithUI;
		readonly IHeroesLibrary	_heroesLibrary;
		readonly IGOHeroFactory	_goHeroesFactory;

		public event 			Action<PlayerHero, PlayerHero> 	onHeroUpdated;

		/// <summary>
		/// Ordered by the library's heroKeys; entries are copies, so a replaced entry can serve as
		/// the "before" snapshot.
		/// </summary>
		public List<PlayerHero>	heroes { get; private set; }

		public int				collectionWeight
		{
			get
			{
				var weight = 0d;
				foreach (var pair in _playerState.state.heroes.by_id)
				{
					if (pair.Value.isLocked() == false)
						weight += pair.Value.goHero.Weight;
				}

				// Sums Weight over unlocked owned heroes only, as a double, and rounds it to an
				// int.
				return Utils.roundDouble(weight);
			}
		}

		bool					hasFreeSkip
		{
			get { return !_playerState.state.getGlobalFlag(GlobalFlags.not_free_skip_stamina); }
		}

		public
		void heroChangeable(PlayerHero hero, out bool isUpgradable, out bool isEnhanceable, out int enhanceNeedLevel, out bool isSkippable)
		{
			isUpgradable = hero.isUpgradable(_heroesLibrary);
			isSkippable = !hero.isLocked() && !hero.isOnDuty() && hero.stamina < hero.goHero.MaxStamina && _playerState.state.getGlobalFlag(GlobalFlags.stamina_recharge);

			// The requirement is read for the next enhancement; at enhancement 1 with four
			// entries, index 2 is used, and at the last index it falls back to entry 0.
			var heroEnhanceLevelNeed = _heroesLibrary.enhanceLevelRequirement[0];
			if (hero.enhancement < _heroesLibrary.enhanceLevelRequirement.Count - 1)
				heroEnhanceLevelNeed = _heroesLibrary.enhanceLevelRequirement[hero.enhancement + 1];
			
			isEnhanceable = !hero.isLocked() && (hero.enhancement < _heroesLibrary.maxEnhanceLevel && hero.level >= heroEnhanceLevelNeed && !_playerState.state.getGlobalFlag(GlobalFlags.enhance_lock));

			// -1 means the hero's level already meets the requirement.
			enhanceNeedLevel = -1;
			if (hero.level < heroEnhanceLevelNeed)
				enhanceNeedLevel = heroEnhanceLevelNeed;
		}

		public
		void upgrade(string heroId)
		{
            var player = _playerState.state;
		    // Taken before sending; the reply callback logs before minus after, so gold going from
		    // 500 to 300 logs 200.
		    var goldBeforeUpgrade = player.wealth.gold;
		    var heroExpBeforeUpgrade = player.heroes.by_id[heroId].exp;

		    _clientWithUI.sendWithUIBlock(
				new SMHeroUpgrade(heroId, false),
				(command, userMessage) =>
				{
				    var go = _heroesLibrary.heroById(heroId);
				    var playerHero = player.heroes.by_id[heroId];

				    sendHeroUpgrade(
				        heroId: heroId,
				        heroRarity: go.rarity.ToString(),
				        heroLvl: playerHero.l,
				        reason: "lvl_up",
				        heroValue: heroExpBeforeUpgrade - playerHero.exp,
				        gold: goldBeforeUpgrade - player.wealth.gold
				        );
				}
			);
		}

		public
		void enhance(string heroId, Recompense currency)
		{
		    var player = _playerState.state;
			var premBeforeUpgrade = player.wealth.premium;

			_clientWithUI.sendWithUIBlock(
				new SMHeroEnhance(heroId, currency.ToString()), (command, userMessage) =>
				{
				    var go = _heroesLibrary.heroById(heroId);
				    var playerHero = player.heroes.by_id[heroId];

				    sendHeroUpgrade(
				        heroId: heroId, 
				        heroRarity: go.rarity.ToString(),
				        heroLvl: playerHero.l, 
				        reason: "enhance",
				        premium: premBeforeUpgrade - player.wealth.premium
				        );
				}
			);
		}

		public
		void skipRecover(string heroId)
		{
		    _server.sendImportantMessage(hasFreeSkip ? (SMBase) new SMHeroSkipRestoreFree(heroId) : new SMHeroSkipRestore(heroId));
		}

		public 
		long timeUntilFullStamina(PlayerHero playerHero)
		{
			// On duty, stamina_left is the wait; otherwise it is the time to the next stamina
			// point. With MaxStamina 10, stamina 4 and a cost of 2, 3 points are missing; 60 s to
			// the next point and a part-restore time of 300 gives 60 + 2*300 = 660.
			var timeLeft = playerHero.isOnDuty() ? playerHero.stamina_left : playerHero.timeUntilNextStamina(_serverTime);
			var staminaLeft = (playerHero.goHero.MaxStamina - playerHero.stamina) / _heroesLibrary.battleStaminaCost;

			return timeLeft + ((staminaLeft - 1) * _heroesLibrary.staminaPartRestoreTime);
		}

		public
		RecompenseHelper skipRecoverPrice(PlayerHero playerHero)
		{
			var timeLeft = timeUntilFullStamina(playerHero);
			// Returns null, meaning no price, when the skip is free or the wait is within the free
			// restore time.
			if (hasFreeSkip || (timeLeft <= _heroesLibrary.staminaFreeRestoreTime))
				return null;	

			// timeToPoint is the time to refill from empty; the price is refillPrice scaled by the
			// share of that time left, clamped to [min, max], then rounded up to whole premium. A
			// refillPrice of 20 with 900 of 3600 left gives 5 before clamping.
			var timeToPoint 	= playerHero.goHero.MaxStamina / _heroesLibrary.battleStaminaCost * _heroesLibrary.staminaPartRestoreTime;
			// Starts from minRestorePrice and rises with the hero's BaseWeight along a power curve
			// scaled by the gap between the max and min prices.
			var refillPrice 	= ((float) _heroesLibrary.maxRestorePrice - _heroesLibrary.minRestorePrice) / 4306f * Mathf.Pow(playerHero.goHero.BaseWeight - 145f, 0.82f) + _heroesLibrary.minRestorePrice;

			var price = refillPrice * timeLeft / timeToPoint;
			price = Math.Min(_heroesLibrary.maxRestorePrice, price);
			price = Math.Max(_heroesLibrary.minRestorePrice, price);

			return new RecompenseHelper {premium = Mathf.CeilToInt(price)};
		}

		void onHeroesUpdated(string command, Dictionary<string, object> message)
		{
			// Each message key is a hero id. An id still in player state replaces its entry at the
			// same index with a fresh copy and raises the event with the old entry. An id no
			// longer there has its entry reset to level 0, exp 0 and status open.
			foreach (var keyValue in message)
			{
				var heroId = keyValue.Key;

				var index = heroes.FindIndex(hero => hero.id == heroId);
				var heroSnapshot = heroes[index];

				if (_playerState.state.heroes.by_id.ContainsKey(heroId) == true)
				{
					var newHero = _playerState.state.heroes.by_id[heroId].copy();
					heroes.RemoveAt(index);
					heroes.Insert(index, newHero);

					if (onHeroUpdated != null)
					{
						onHeroUpdated(heroSnapshot, newHero);
						_log.LogFormat(LogTag, "hero '{0}' updated during '{1}'", heroId, command);
					}
				}
				else
				{
					var result = heroes.Find(hero => hero.id == heroId);
					result.l = 0;
					result.exp = 0;
					result.status = GOHeroStatus.open;
				}
			}
		}

		List<PlayerHero>	collectAllHeroes()
		{
			var list = new List<PlayerHero>();
		    var heroes = _playerState.state.heroes.by_id;

            foreach (var curKey in _heroesLibrary.heroKeys)
			{
				PlayerHero hero;

                // Unowned heroes get a placeholder built by the factory with all zero arguments.
                if (!heroes.TryGetValue(curKey, out hero))
				    hero = new PlayerHero{ id = curKey, goHero = _goHeroesFactory.getHero(curKey, 0, 0, 0) };
				else
                    hero = hero.copy();

			    list.Add(hero);
			}

			return list;
		}

		void sendHeroUpgrade(string heroId, string heroRarity, int heroLvl, string reason, int? heroValue = null, int? gold = null, int? premium = null)
		{
			var evt = new StatEvent(StatEventType.hero_upgrade, new List<EventField>());
			evt.customFields.Add(new EventField("hero_id", EventFieldType.pd16, heroId));
			evt.customFields.Add(new EventField("hero_rarity", EventFieldType.pd, heroRarity));
			evt.customFields.Add(new EventField("hero_lvl", EventFieldType.ui8, heroLvl));
			evt.customFields.Add(new EventField("reason", EventFieldType.gd, reason));

			// Optional fields are added only when a value is given, so upgrade events carry hero
			// and gold values and enhance events carry premium.
			if (heroValue.HasValue)
				evt.customFields.Add(new EventField("hero_value", EventFieldType.ui8, heroValue.Value));

			if (gold.HasValue)
				evt.customFields.Add(new EventField("gold_value", EventFieldType.ui16, gold.Value));

			if (premium.HasValue)
				evt.customFields.Add(new EventField("premium_value", EventFieldType.ui16, premium.Value));

		    _stat.sendEvent(evt, StatFieldsName.FieldGroups.CommonInfo);
		}
	}
}
