namespace Game.Requirements
{
    /// <summary>
    /// One condition from a dictionary's reqs list: the entity measured and the value it must reach, max its upper
    /// bound (0: none); id names the episode ("mission.episode") of an episode_complete requirement.
    /// </summary>
    public class Requirement
    {
        public enum Entity
        {
            player_level,
            hero_level,
            hero_count,
            total_hero_weight,
            episode_complete
        }

        public Entity entity;
        public int value;
        public int max;
        public string id;
    }
}
