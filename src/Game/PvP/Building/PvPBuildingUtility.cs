/*
 * Combines a building's template with the player's saved state into one wrapper, returning null
 * for an empty type or an unknown template.
 */
using Data.GameObjects;

namespace Game.PvP.Building
{
	public static class PvPBuildingUtility
	{
		public static PvPBuildingWrapper getPvPBuilding(this IPlayerState playerState, ISimpleLibrary<PvPBuildingTemplate> library, string buildingType)
		{
			if (string.IsNullOrEmpty(buildingType))
			{
				return null;
			}
			PvPBuildingTemplate template = library.itemById(buildingType);
			if (template == null)
			{
				return null;
			}
			PvPBuildingState buildingState = null;
			// If the player has no state for this building, buildingState stays null and the
			// wrapper is still returned.
			playerState.state.pvp_buildings.by_id.TryGetValue(buildingType, out buildingState);
			PvPBuildingWrapper wrapper = new PvPBuildingWrapper(playerState)
			{
				building = buildingState,
				template = template
			};
			if (!string.IsNullOrEmpty(template.inheritor))
			{
				wrapper.inheritedBuildingId = template.inheritor;
				// The inheritor's template can be null if that id is not in the library.
				wrapper.inheritedTemplate = library.itemById(template.inheritor);
			}
			return wrapper;
		}
	}
}
