/*
 * Hero template library: level, enhance and gear caps, stamina restore times, restore price
 * bounds, battle stamina cost, default and maximum params, faction params, enhance bonuses and
 * requirements, and lookups of heroes and factions by id with fuse and enhance prices.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;

namespace Game
{
	public interface IHeroesLibrary
	{
	    int maximumHeroLevel { get; }
        GOHeroTemplateParams maximumParams { get; }

        int staminaPartRestoreTime { get; }
        int staminaFreeRestoreTime { get; }

        int minRestorePrice { get; }
        int maxRestorePrice { get; }

        int battleStaminaCost { get; }

        GOHeroTemplateParams defaultParams { get; }

        Dictionary<string, GOHeroTemplate> factionsParams { get; }
        Dictionary<string, int> maxStamina { get; }

        /// <summary>
        /// The outer key is an int enhance level, and the inner map goes from string to float
        /// bonus.
        /// </summary>
        Dictionary<int, Dictionary<string, float>> enhanceBonuses { get; }
        Dictionary<int, int> enhanceLevelRequirement { get; }
        int maxEnhanceLevel { get; }
        int maxGearLevel { get; }

        IList<string> heroKeys { get; }

        int heroesCount { get; }

	    GOHeroTemplate heroById(string id);

        GOHeroTemplate factionById(string id);

        /// <summary>
        /// The fuse price depends on gear level and rarity.
        /// </summary>
        RecompenseHelper getFusePrice(int gearLevel, GOHeroRarity rarity);
        /// <summary>
        /// Returns two prices through out parameters, one premium and one in battle points.
        /// </summary>
        void getEnhancePrice(int enhanceLevel, GOHeroRarity rarity, out RecompenseHelper premium, out RecompenseHelper battlePoints);

        void update();
    }
}
