/*
 * Parses tournament rewards given as [place, rewards] entries into a map from integer place to
 * RecompenseHelper, passing each rewards value to RecompenseParser. Non-list elements and entries
 * shorter than two are skipped. TournamentRewardInfo pairs a place range with a rating, rewards
 * and an instance id.
 */
using System.Collections.Generic;

namespace Game.Auxiliary
{
    public class TournamentDataRewardsParser : Common.ICustomParser
    {
        public object parse(object source)
        {
            var rewards = source as List<object>;
            if (rewards == null)
                return null;
            var prices = new List<List<object>>();
            foreach (var item in rewards)
            {
                var reward = item as List<object>;
                if (reward == null)
                    continue;
                prices.Add(reward);
            }

            return parse(prices);
        }

        private TournamentDataRewardsHelper parse(List<List<object>> rewards)
        {
            var result = new TournamentDataRewardsHelper();
            var recompenseParser = new RecompenseParser();

            for (var i = 0; i < rewards.Count; i++)
            {
                var item = rewards[i];
                if (item.Count < 2)
                    continue;
                int place;
                // Entries whose place does not read as an int are skipped. When RecompenseParser
                // returns null, the stored reward is null.
                if (Common.ObjectUtils.getInt(item[0], out place))
                    Common.Utils.AddOrReplace(result.parsed, place, recompenseParser.parse(item[1]) as RecompenseHelper);
            }

            return result;
        }
    }

    [Common.CustomParser(typeof(TournamentDataRewardsParser))]
    public class TournamentDataRewardsHelper
    {
        /// <summary>
        /// Keyed by a single place number.
        /// </summary>
        public Dictionary<int, RecompenseHelper> parsed = new Dictionary<int, RecompenseHelper>();
    }

    public class TournamentRewardInfo
    {
        public TournamentRewardsPlaces place;
        public int rating;
        public RecompenseHelper rewards;
        public string instance_id;
    }
}
