/*
 * Declares encounter data for a settable mission id: arena, rewards, enemies, VIP multiplier type,
 * extra-encounter flag, cooldown, next episode and progress.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Mission;
namespace GameGUI.Windows.Encounter
{
	public interface IEncounterModel
	{
		string missionId { get; set; }
		string arena { get; }
		RecompenseHelper rewards { get; }
		IList<GOMissionHero> enemies { get; }
		string vipMultiplierType { get; }
		bool isExtraEncounter { get; }
		SideEncounterCooldownInfo cooldownInfo { get; }
		LevelObjectWrapper getNextEncounterEpisode();
		Progress getProgress();
	}
}
