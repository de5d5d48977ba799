/*
 * Builds a GOHero from library templates in a fixed order: level and enhance parameters first,
 * then additive gear bonuses, then abilities, tactic and finally current health and weight. The
 * order matters because gear bonuses are added to the base values written by loadHeroParams, and
 * setAftermath reads the final health, damage and crit values. Abilities are appended from three
 * sources in turn: library defaults, then the faction template, then the hero template.
 */
using Game.Gear;
using System.Collections.Generic;
using System;
using Data.GameObjects;
using Common;

namespace Game
{
	public class GOHeroFactory : IGOHeroFactory
	{
		const string LogTag = "GOHeroFactory";
		/// <summary>
		/// Divisor applied at the end of the weight formula in setAftermath.
		/// </summary>
		const double WeightConst = 73.43933177;

		IHeroesLibrary _heroesLib;
		ISimpleLibrary<GearTemplate> _gearLibrary;
		ISimpleLibrary<HeroGearTemplate> _heroGearLibrary;

		public GOHeroFactory(IHeroesLibrary heroesLib, ISimpleLibrary<GearTemplate> gearLibrary, ISimpleLibrary<HeroGearTemplate> heroGearLibrary)
		{
			_heroesLib = heroesLib;
			_gearLibrary = gearLibrary;
			_heroGearLibrary = heroGearLibrary;
		}

		public GOHero getHero(string heroName, IHero hero)
		{
			return getHero(heroName, hero.level, hero.enhanceLevel, hero.gearLevel, hero.gearData);
		}

		public GOHero getHero(string heroName, int level, int enhanceLevel, int gearLevel = 0, List<GearData> gearData = null)
		{
			var resultHero = new GOHero()
			{
				HeroName = heroName
			};

			GOHeroTemplate heroFromLib = _heroesLib.heroById(heroName);
			// The faction is itself a hero template, looked up by the string form of the hero's
			// faction value.
			GOHeroTemplate faction = _heroesLib.factionById(heroFromLib.faction.ToString());
            loadHeroParams(ref resultHero, level, enhanceLevel, heroFromLib);
            loadHeroGear(ref resultHero, gearLevel, gearData);
            // Abilities are only appended, never merged, so a name present in several sources
            // appears once per source.
            loadHeroAbilities(ref resultHero, _heroesLib.defaultParams.abilities);
			loadHeroAbilities(ref resultHero, faction.parameters.abilities);
			loadHeroAbilities(ref resultHero, heroFromLib.parameters.abilities);
			// The tactic comes from the faction template, not from the hero's own template.
			loadHeroTactic(ref resultHero, faction);
			setAftermath(ref resultHero, heroFromLib);

			return resultHero;
		}

		void loadHeroParams(ref GOHero hero, int level, int enhanceLevel, GOHeroTemplate heroFromLib)
		{
			hero.heroType = heroFromLib.type;
			hero.Level = level;
			hero.Rarity = heroFromLib.rarity;
			hero.IsMale = heroFromLib.gender == 1;
			hero.Faction = heroFromLib.faction;
			// A template stamina of 0 means "use the default stamina for this rarity".
			hero.MaxStamina = heroFromLib.parameters.stamina == 0 ? _heroesLib.maxStamina[heroFromLib.rarity.ToString()] : heroFromLib.parameters.stamina;
			hero.EnhanceLevel = enhanceLevel;
			hero.YoutubeId = heroFromLib.youtube_id;
			_heroesLib.getEnhancePrice(enhanceLevel, hero.Rarity, out hero.EnhancePremiumPrice, out hero.EnhanceBattlePointsPrice);
			float enhanceBonus = 1f;
			// Enhance level 0 keeps a 1x multiplier; otherwise the bonus is looked up by enhance
			// level, then by the hero level as a string. For example hp 100 with bonus 1.2 gives
			// 120.
			if (enhanceLevel > 0) {
			     enhanceBonus = _heroesLib.enhanceBonuses[enhanceLevel][level.ToString()];
			}
			// Levels 0 and 1 use the template's base parameters, higher levels use the per-level
			// table.
			var currentLevelParameters = level <= 1 ? heroFromLib.parameters.toGradeLevel() : heroFromLib.levels[level];
			hero.BaseMaxHealth = currentLevelParameters.hp * enhanceBonus;
			hero.BaseDamage = currentLevelParameters.d * enhanceBonus;
			hero.BaseCritChance = currentLevelParameters.crit;
			hero.BaseWeight = currentLevelParameters.weight;
			hero.ModelName = string.IsNullOrEmpty(heroFromLib.model_prefab) ? hero.HeroName : heroFromLib.model_prefab;
			hero.Weapon = string.IsNullOrEmpty(heroFromLib.weapon_prefab) ? _heroesLib.defaultParams.weapon_prefab : heroFromLib.weapon_prefab;
			hero.BaseCritDamage = (float)heroFromLib.parameters.crit_k;
			hero.BaseInitiative = heroFromLib.parameters.pr;
			// levels[level] is read even at level 0 or 1, so the table needs an entry for the
			// current level.
			hero.ExpToCurrentLvl = heroFromLib.levels[level].exp;
			// At maximum level ExpToNextLvl and UpgradePrice stay at their defaults.
			if (level < _heroesLib.maximumHeroLevel)
			{
				hero.ExpToNextLvl = heroFromLib.levels[level + 1].exp;
				hero.UpgradePrice = heroFromLib.levels[level + 1].price;
			}
		}

		void loadHeroGear(ref GOHero hero, int gearLevel, List<GearData> gearData)
		{
			hero.GearLevel = gearLevel;
			hero.Gear = gearData;
			hero.UpgradeGearPrice = _heroesLib.getFusePrice(gearLevel + 1, hero.Rarity);

			List<ItemAttribute> gearLevelBonuses;
			HeroGearTemplate additionalGearBonus = _heroGearLibrary.itemById(hero.HeroName);
			// With gear level 0 or no gear template, only equipped gear items add bonuses.
			if (additionalGearBonus == null || additionalGearBonus.tier == null || gearLevel == 0)
			{
				gearLevelBonuses = null;
			}
			else
			{
				gearLevelBonuses = additionalGearBonus.tier[gearLevel.ToString()].attributes;
			}
			// Only hp, damage and crit chance get gear bonuses, and these are added after the
			// enhance multiplier, so they are not scaled by it. For example 120 hp plus a 30 hp
			// bonus gives 150.
			addParameterBonus(ref hero.BaseMaxHealth, gearLevelBonuses, gearData, ItemAttribute.Param.hp);
			addParameterBonus(ref hero.BaseDamage, gearLevelBonuses, gearData, ItemAttribute.Param.d);
			addParameterBonus(ref hero.BaseCritChance, gearLevelBonuses, gearData, ItemAttribute.Param.crit);
		}

		/// <summary>
		/// Adds to the parameter the value of every attribute of this type, taken from the
		/// gear-level bonuses and from the current tier of each equipped item.
		/// </summary>
		void addParameterBonus(ref float parameter, List<ItemAttribute> gearLevelbonuses, List<GearData> gearData, ItemAttribute.Param type)
		{
			var bonuses = new List<ItemAttribute>();
			if (gearLevelbonuses != null)
			{
				bonuses.AddRange(gearLevelbonuses.FindAll((ItemAttribute item) => { return item.param == type;  }));
			}
			if (gearData != null)
			{
				foreach (var item in gearData)
				{
					// Only items whose equipped flag is exactly 1 count.
					if (item.equipped != 1)
						continue;
					GearTemplate gear = _gearLibrary.itemById(item.item_id);
					TierData tier = gear.tier[item.tier.ToString()];
					bonuses.AddRange(tier.attributes.FindAll((ItemAttribute tierItem) => { return tierItem.param == type; }));
				}
			}
			for (int i = 0; i < bonuses.Count; i++)
			{
				var itemAttribute = bonuses[i];
				parameter += itemAttribute.value;
			}
		}

		void loadHeroAbilities(ref GOHero hero, Dictionary<string, GOHeroTemplateAbility> templateAbilities)
		{
			foreach (var item in templateAbilities)
			{
				GOHeroTemplateAbility templateAbility = item.Value;
				GOHeroAbility ability = new GOHeroAbility();
				ability.AbilityName = item.Key;
				if (string.IsNullOrEmpty(templateAbility.type))
				{
					ability.AbilityType = AbilityType.Active;
				}
				else
				{
					// Case-insensitive parse, which throws on a name that is not an AbilityType
					// member.
					ability.AbilityType = (AbilityType)Enum.Parse(typeof(AbilityType), templateAbility.type, true);
				}
				ability.damage_add = templateAbility.damage_add;
				ability.damage_coef = templateAbility.damage_coef;
                ability.armor_coef = templateAbility.armor_coef;
				ability.attack_fail = templateAbility.attack_fail;
				ability.attack_success = templateAbility.attack_success;
				ability.target_faction = templateAbility.target_faction;
				ability.heal_coef = templateAbility.heal_coef;
				ability.block_chance = templateAbility.block_chance;
				ability.add_rage_coef = templateAbility.add_rage_coef;
				ability.add_rage = templateAbility.add_rage;
                ability.initiative_mod = templateAbility.initiative_mod;
				ability.crit_chance_static = templateAbility.crit_chance_static;
				ability.crit_chance_mod = templateAbility.crit_chance_mod;
				ability.crit_damage = templateAbility.crit_damage;
				ability.stamina_reduction_coef = templateAbility.stamina_reduction_coef;
				ability.additional_freeattack_chance = templateAbility.additional_freeattack_chance;
				ability.duration = templateAbility.duration;
				ability.buff_duration = templateAbility.buff_duration;
				hero.HeroAbilities.Add(ability);
			}
		}

		void loadHeroTactic(ref GOHero hero, GOHeroTemplate heroTemplate)
		{
			hero.TacticName = heroTemplate.tactic;
		}

		void setAftermath(ref GOHero hero, GOHeroTemplate heroFromLib)
		{
			// A newly built hero starts at full health, including gear bonuses.
			hero.CurrentHealth = hero.BaseMaxHealth;
			double wCoefCrit = heroFromLib.parameters.w_coef_crit;
			double wCoefD = heroFromLib.parameters.w_coef_d;
			double wCoefPr = heroFromLib.parameters.w_coef_pr;
			double wCoefHp = heroFromLib.parameters.w_coef_hp;
			// Multiplies health, damage, a crit factor 1 + chance × (critDamage − 1) and an
			// initiative factor 1 + 0.5 × (pr + wCoefPr − 1) / 14 with the other three
			// coefficients, then divides by WeightConst. For example crit 0.2 with crit damage 2
			// gives 1.2, and pr 15 with wCoefPr 0 gives 1.5.
			hero.Weight = Utils.roundDouble(hero.BaseMaxHealth * hero.BaseDamage * (1 + hero.BaseCritChance * (hero.BaseCritDamage - 1)) * (1 + 0.5 * (hero.BaseInitiative + wCoefPr - 1) / 14) * wCoefHp * wCoefD * wCoefCrit / WeightConst);
		}

	}
}
