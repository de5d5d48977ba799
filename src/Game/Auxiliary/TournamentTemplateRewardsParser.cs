/*
 * Parses tournament template rewards, where each [places, rewards] entry gives either one place or
 * a [from, to] range, into an ordered list of TournamentRewardInfo. The rewards part is passed to
 * RecompenseParser. The same file also converts battle log rows into TournamentBattleInfo records.
 */
using System;
using System.Collections.Generic;
using Common;
using Game.Auxiliary;

namespace Game.Auxiliary
{
    public class TournamentTemplateRewardsParser : Common.ICustomParser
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

        private TournamentTemplateRewardsHelper parse(List<List<object>> rewards)
        {
            var result = new TournamentTemplateRewardsHelper();
            var recompenseParser = new RecompenseParser();

            for (var i = 0; i < rewards.Count; i++)
            {
                var item = rewards[i];
                if (item.Count < 2)
                    continue;
                // Entries are appended in input order, and repeated places are all kept. rating
                // and instance_id stay unset.
                result.parsed.Add(new TournamentRewardInfo()
                {
                    place = parsePlaces(item[0]),
                    rewards = recompenseParser.parse(item[1]) as RecompenseHelper
                });
            }

            return result;
        }

        /// <summary>
        /// A number gives a one-place range, so 3 becomes from 3 to 3. A list cannot be converted,
        /// so getInt returns 0 and the value is read as [from, to]: [4, 10] becomes 4 to 10. The
        /// list must hold at least two elements.
        /// </summary>
        private TournamentRewardsPlaces parsePlaces(object places)
        {
            var onePlace = getInt(places);
            if (onePlace == 0)
            {
                var places_from_to = places as List<object>;
                return new TournamentRewardsPlaces
                {
                    from = getInt(places_from_to[0]),
                    to = getInt(places_from_to[1])
                };
            }
            else
            {
                return new TournamentRewardsPlaces
                {
                    from = onePlace,
                    to = onePlace
                };
            }
        }

        private int getInt(object item)
        {
            try
            {
                var result = (int)Convert.ChangeType(item, typeof(int));
                return result;
            }
            catch
            {
            }

            return 0;
        }
    }

    [Common.CustomParser(typeof(TournamentTemplateRewardsParser))]
    public class TournamentTemplateRewardsHelper
    {
        public List<TournamentRewardInfo> parsed = new List<TournamentRewardInfo>();
    }

    public class TournamentRewardsPlaces
    {
        public int from;
        public int to;
    }
}

namespace Game.Auxiliary
{
    public static class TournamentBattleLogParser
    {
        /// <summary>
        /// A null log gives null. Rows too short to parse become null entries in the result.
        /// </summary>
        public static List<TournamentBattleInfo> battle_log_parsed(List<List<object>> battle_log)
        {
            if (battle_log == null)
                return null;
            return battle_log.ConvertAll(parse);
        }

        /// <summary>
        /// Needs at least four elements: item[1] is the opponent id, item[2] the side name parsed
        /// into Type, and item[3] the outcome. The outcome is true only when it reads as 1. item[0]
        /// is not used.
        /// </summary>
        public static TournamentBattleInfo parse(List<object> item)
        {
            if (item.Count < 4)
                return null;
            var info = new TournamentBattleInfo {opponentId = item[1].ToString()};
            Utils.tryParseEnum(item[2].ToString(), out info.type);
            // result
            int result;
            ObjectUtils.getInt(item[3], out result);
            info.result = result == 1;
            return info;
        }
    }


    public class TournamentBattleInfo
    {
        public enum Type
        {
            attack,
            defend
        }

        public string opponentId;
        public Type type;
        public bool result;
    }
}
