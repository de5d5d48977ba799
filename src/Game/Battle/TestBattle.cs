/*
 * Inspector-editable setup for a test battle: arena name, attack probability, modification, and
 * lists of ally and enemy heroes. Each list starts with three default entries holding a name, a
 * level and an enhance level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Battle
{
	public class TestBattle : MonoBehaviour
	{
		public BattleSettings battleSettings;

		[System.Serializable]
		public class BattleSettings
		{
			public string arena = "Beach";
			public int attackProbability = 25;
			public string modification = "none";
			public List<HeroData> allies = new List<HeroData> { new HeroData(), new HeroData(), new HeroData() };
			public List<HeroData> enemies = new List<HeroData> { new HeroData(), new HeroData(), new HeroData() };
		}

		[System.Serializable]
		public class HeroData
		{
			public string heroName = "None";
			public int heroLevel = 1;
			public int heroEnhanceLevel = 0;
		}
	}
}
