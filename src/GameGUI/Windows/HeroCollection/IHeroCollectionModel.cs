/*
 * Declares the hero collection model: heroes, collection weight, per-hero flags from
 * heroChangeable via out parameters, upgrade, enhance with a currency, stamina time and skip
 * price, and skipRecover.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
namespace GameGUI.Windows.HeroCollection
{
	public interface IHeroCollectionModel : IServerModel, IDisposable
	{
		event Action<PlayerHero, PlayerHero> onHeroUpdated;
		List<PlayerHero> heroes { get; }
		int collectionWeight { get; }
		void heroChangeable(PlayerHero hero, out bool isUpgradable, out bool isEnhanceable, out int enhanceNeedLevel, out bool isSkippable);
		void upgrade(string heroId);
		void enhance(string heroId, Recompense currency);
		void skipRecover(string heroId);
		long timeUntilFullStamina(PlayerHero playerHero);
		RecompenseHelper skipRecoverPrice(PlayerHero playerHero);
	}
}
