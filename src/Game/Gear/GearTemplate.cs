/*
 * Defines the data shapes behind gear templates: a faction plus per-tier attributes, slots and
 * crafting data. Craft.reciped converts the loosely typed recipe rows into typed entries once and
 * then reuses them.
 */
using System.Collections.Generic;

using Data.GameObjects;

namespace Game.Gear
{
	public class GearTemplate
	{
		public GOHeroFaction faction;
		public Dictionary<string, TierData> tier; // upgrade level -> data
	}

	public class TierData
	{
		public List<ItemAttribute> attributes;
		public List<GearData> slots;
		public Craft craft;

		public class Craft
		{
            public Auxiliary.RecompenseHelper price;
			public List<List<object>> recipe;
			private List<GearDataWithCount> _recipedCached;

			/// <summary>
			/// Reads each recipe row by position as [item id, tier, count], going through ToString
			/// before parsing. For example, a row ["sword", 2, 3] gives item_id "sword", tier 2 and
			/// count 3. The first result is cached, so any later change to recipe is not reflected.
			/// </summary>
			public List<GearDataWithCount> reciped()
			{
				if (_recipedCached != null)
				{
					return _recipedCached;
				}

				_recipedCached = new List<GearDataWithCount>();
				for (var i = 0; i < recipe.Count; i++)
				{
					var gear = recipe[i];
					var gearData = new GearDataWithCount()
					{
						item_id = gear[0].ToString(),
						tier = int.Parse(gear[1].ToString()),
						count = int.Parse(gear[2].ToString()),
					};
					_recipedCached.Add(gearData);
				}

				return _recipedCached;
			}
		}
	}

	public class GearDataWithCount: GearData
	{
		public int count;
	}

	public class ItemAttribute
	{
		public Param param;
		public float value;

		public enum Param
		{
			d,
			hp,
			crit,
		}
	}
}
