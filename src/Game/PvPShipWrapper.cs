using Data.GameObjects;

namespace Game
{
    /// <summary>
    /// Another player's ship on the sea map with the group (tier) it sails in.
    /// </summary>
    public class PvPShipWrapper
    {
        public enum State
        {
            Disabled,
            Active,
            Completed
        }

        public readonly PvPShip shipData;
        public readonly PvPShipsGroup template;
        public State state;

        public PvPShipWrapper(PvPShip shipData, PvPShipsGroup template)
        {
            this.shipData = shipData;
            this.template = template;
            state = shipData == null ? State.Disabled : State.Active;
        }

        /// <summary>
        /// The ship with this id among the player's groups: active unless its captain is already beaten; null when none.
        /// </summary>
        public static PvPShipWrapper getPvPShip(string shipId)
        {
            var groups = TheGame.ioc.getClass<IPlayerState>().state.pvp_ships;
            if (groups == null) return null;
            foreach (var group in groups.Values)
            {
                if (group.active == null) continue;
                foreach (var ship in group.active.Values)
                {
                    if (ship.shipId != shipId) continue;
                    var completed = group.completed != null && group.completed.ContainsKey(ship.user_id.ToString());
                    return new PvPShipWrapper(ship, group) { state = completed ? State.Completed : State.Active };
                }
            }
            return null;
        }
    }
}
