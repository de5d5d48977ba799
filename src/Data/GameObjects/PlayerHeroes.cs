/*
 * Keeps all player heroes by id and the ids on the team, and builds the team as copies.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Game;
using Server;


namespace Data.GameObjects
{
    public class PlayerHeroes
    {
        public Dictionary<string, PlayerHero> by_id = new Dictionary<string, PlayerHero>();
        public List<string> team = new List<string>();

        /// <summary>
        /// Follows by_id enumeration order, not team order. Team ids missing from by_id are
        /// skipped, and each read returns new shallow copies.
        /// </summary>
        public List<PlayerHero> teamHeroes
        {
            get
            {
                var heroes = new List<PlayerHero>();
                foreach (var pair in by_id)
                {
                    if (team.Contains(pair.Key))
                    {
                        heroes.Add(pair.Value.copy());
                    }
                }
                return heroes;
            }
        }
    }
}
