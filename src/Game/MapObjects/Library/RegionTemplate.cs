namespace Game.MapObjects.Library
{
    /// <summary>
    /// A region of the sea map from the regions dictionary: the mission it opens, its PvP buildings and the quest that completes it.
    /// </summary>
    public class RegionTemplate
    {
        public string id;
        public string root_mission;
        public string opensMission;
        public string complete_quest;
        public string pvp_building1;
        public string pvp_building2;
    }
}
