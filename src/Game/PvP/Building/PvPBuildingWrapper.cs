using Data.GameObjects;

namespace Game.PvP.Building
{
    /// <summary>
    /// A PvP building's template with its state from the player's pvp_buildings; building is null while nobody owns it.
    /// </summary>
    public class PvPBuildingWrapper
    {
        private readonly IPlayerState _playerState;

        public PvPBuildingState building;
        public PvPBuildingTemplate template;
        public string inheritedBuildingId;
        public PvPBuildingTemplate inheritedTemplate;

        public PvPBuildingWrapper(IPlayerState playerState)
        {
            _playerState = playerState;
        }

        private PvPBuildingData data
        {
            get { return building == null ? null : building.building_data; }
        }

        public bool userIsOwner
        {
            get { return data != null && data.owner != null && data.owner.id == _playerState.playerId; }
        }

        public bool hasReward
        {
            get { return building != null && building.pending_rewards != null && building.pending_rewards.Count > 0; }
        }

        /// <summary>
        /// Open to an attack: neither closed nor locked by another battle.
        /// </summary>
        public bool available
        {
            get { return data != null && !data.closed && !data.locked; }
        }

        /// <summary>
        /// Seconds of the current reward period already passed.
        /// </summary>
        public int timeSpent
        {
            get { return data == null ? 0 : System.Math.Max(0, template.rewards_duration - data.timeTillRewardOwnerActual); }
        }
    }
}
