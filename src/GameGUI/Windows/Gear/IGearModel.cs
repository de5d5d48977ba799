/*
 * Declares the gear model: wrapping hero gear, status per gear level, inventory, suitable heroes,
 * crafting, adding gear to a hero slot, fusing, and checks for crafting and fusing.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
namespace GameGUI.Windows.Gear
{
	public interface IGearModel
	{
		event Action onGearInventoryChanged;
		event Action<GearWrapper> onGearChanged;
		int maxGearLevel { get; }
		List<GearWrapper> wrapHeroGear(GOHero hero);
		GearWrapper wrapGear(GearData data, int slot, bool withStatus);
		GearStatus gearStatus(List<GearWrapper> gear, int gearLevel);
		List<GearWrapper> inventory();
		List<GOHero> suitableHeroes(GearWrapper wrapper);
		/// <summary>
		/// craftPrice is passed by ref, so the call may replace the caller's value.
		/// </summary>
		bool canCraftOrHas(GearWrapper wrapper, ref RecompenseHelper craftPrice, bool forceCraftOne = false);
		void heroAddGear(string hero, int slot);
		void gearCraft(string id, int tier, Action onDone);
		void heroFuse(string hero);
		bool canFuse(int heroGearLevel, List<GearWrapper> gear);
	}
}
