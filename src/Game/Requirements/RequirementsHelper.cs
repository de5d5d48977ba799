using System.Collections.Generic;

namespace Game.Requirements
{
    public static class RequirementsHelper
    {
        /// <summary>
        /// A requirement is met when the measured value reaches its value and stays within its max.
        /// </summary>
        public static bool checkRequirement(Requirement requirement, int value)
        {
            return requirement == null || (value >= requirement.value && (requirement.max == 0 || value <= requirement.max));
        }

        /// <summary>
        /// The player level the list asks for; 0 when it asks for none.
        /// </summary>
        public static int level(List<Requirement> requirements)
        {
            var requirement = find(requirements, Requirement.Entity.player_level);
            return requirement == null ? 0 : requirement.value;
        }

        /// <summary>
        /// The team weight asked for as {min, max} (max 0: no bound); null when none is asked for.
        /// </summary>
        public static int[] totalHeroWeight(this List<Requirement> requirements)
        {
            var requirement = find(requirements, Requirement.Entity.total_hero_weight);
            return requirement == null ? null : new[] { requirement.value, requirement.max };
        }

        /// <summary>
        /// The episode ("mission.episode") that must be complete first; null when none is asked for.
        /// </summary>
        public static string episodeComplete(List<Requirement> requirements)
        {
            var requirement = find(requirements, Requirement.Entity.episode_complete);
            return requirement == null ? null : requirement.id;
        }

        private static Requirement find(List<Requirement> requirements, Requirement.Entity entity)
        {
            return requirements == null ? null : requirements.Find(item => item != null && item.entity == entity);
        }
    }
}
