using System.Collections.Generic;
using Game.Auxiliary;
using Game.Requirements;

namespace Game.PvP.Building
{
    /// <summary>
    /// A PvP building from pvp_buildings.json: its region, what owning it pays every rewards_duration seconds,
    /// and the building that takes its place once it is claimed (inheritor).
    /// </summary>
    public class PvPBuildingTemplate
    {
        public string id;
        public string region;
        public string battle_arena;
        public string inheritor;
        public RecompenseHelper rewards;
        public RecompenseHelper battle_price;
        public int rewards_duration;
        public int skip_time;
        public List<Requirement> requirements;
    }
}
