using System.Collections.Generic;
using Data.GameObjects;
using Game;

namespace GameGUI.Windows.HeroTask
{
    /// <summary>
    /// A hero task of the player with the heroes sent on it.
    /// </summary>
    public class HeroTaskWrapper
    {
        public readonly string id;
        public HeroTaskData data;

        public HeroTaskWrapper(string id, HeroTaskData data)
        {
            this.id = id;
            this.data = data;
        }

        public bool completed
        {
            get { return data.status == HeroTaskData.Status.complete; }
        }

        /// <summary>
        /// The team met the bonus condition, so the bonus rewards come with the base ones.
        /// </summary>
        public bool bonusRewardsReceived
        {
            get { return completed && data.bonus > 0; }
        }

        public List<PlayerHero> runTeam
        {
            get
            {
                var result = new List<PlayerHero>();
                if (data.run_team == null) return result;
                var heroes = TheGame.ioc.getClass<IPlayerState>().state.heroes.by_id;
                foreach (var heroId in data.run_team)
                {
                    PlayerHero hero;
                    if (heroes.TryGetValue(heroId, out hero)) result.Add(hero);
                }
                return result;
            }
        }
    }
}
