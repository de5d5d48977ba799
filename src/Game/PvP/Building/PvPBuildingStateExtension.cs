using Data.GameObjects;

namespace Game.PvP.Building
{
    public static class PvPBuildingStateExtension
    {
        /// <summary>
        /// True when the building's owner is this player.
        /// </summary>
        public static bool userIsOwner(this PvPBuildingState state, IPlayerState playerState)
        {
            return state != null && state.building_data != null && state.building_data.owner != null
                && state.building_data.owner.id == playerState.playerId;
        }
    }
}
