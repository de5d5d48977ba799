using System.Collections.Generic;

namespace Game.Gear
{
	/// <summary>
	/// Tier data per hero, keyed by upgrade level as a string; the type is shared with item gear.
	/// </summary>
	public class HeroGearTemplate
	{
		public Dictionary<string, TierData> tier; // upgrade level -> data
	}
}
