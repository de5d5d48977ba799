/*
 * Pairs a clan event template from the dictionary with the player's clan run of it, and derives
 * from both the run's state, remaining seconds, stage, goal and rewards. The constructor fixes the
 * template and the run, looking first among the clan's active events and then its finished ones.
 * Everything else re-reads the player state, league and server clock on each call. Stage
 * thresholds and rewards come from the template's ranges, or from the league tier's ranges when
 * the template has none. Without ranges, stages are reached by summing progress_points and every
 * reward is 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Data.GameObjects;
using Data.GameObjects.Clan;
using GameGUI.Windows.Clan;

namespace Game.Clan.Event
{
    /// <summary>
    /// A clan event (boss raid or clan quest) from the dictionary with the player's clan's run of it.
    /// Stages follow the template's ranges: each stamp is [points, additional reward, clan reward]; without ranges
    /// the stages' progress_points add up.
    /// </summary>
    public class ClanEventWrapper
    {
        /// <summary>
        /// ended_at must match this pattern exactly under the invariant culture; any other text
        /// makes the remaining time 0.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public enum ClanEventState
        {
            not_available,
            available,
            activated,
            finished,
            cooldown,
            /// <summary>
            /// An alias with the value of not_available, so the two compare equal and the getter
            /// can only return not_available.
            /// </summary>
            locked = not_available
        }

        public readonly string ident;
        public readonly ClanEventTemplate template;
        public readonly GOClanEvent eventData;

        public ClanEventWrapper(string id)
        {
            ident = id;
            template = TheGame.ioc.getClass<ISimpleLibrary<ClanEventTemplate>>().itemById(id);
            var clan = TheGame.ioc.getClass<IPlayerState>().state.clan;
            if (clan != null)
            {
                eventData = find(clan.events, id) ?? find(clan.events_finished, id);
            }
        }

        /// <summary>
        /// The event of the type that the clan runs, else the first of that type in the dictionary.
        /// </summary>
        public static ClanEventWrapper getClanEventByType(ClanEventType type)
        {
            var library = TheGame.ioc.getClass<ISimpleLibrary<ClanEventTemplate>>();
            // Keeps the first template of the type so that a type the clan has not started still
            // yields a wrapper; a run found later in key order wins over it. Null when no template
            // has the type.
            ClanEventWrapper first = null;
            foreach (var key in library.keys)
            {
                var template = library.itemById(key);
                if (template == null || template.type != type) continue;
                var wrapper = new ClanEventWrapper(key);
                if (wrapper.eventData != null) return wrapper;
                first = first ?? wrapper;
            }
            return first;
        }

        public ClanEventState state
        {
            get
            {
                var playerState = TheGame.ioc.getClass<IPlayerState>().state;
                if (template == null || playerState.clan == null || string.IsNullOrEmpty(playerState.clan.id)
                    || (!string.IsNullOrEmpty(template.region) && !playerState.regions.regionOpened(template.region)))
                {
                    return ClanEventState.not_available;
                }
                if (eventData == null)
                {
                    return ClanEventState.available;
                }
                if (eventData.status == ClanEventStatus.cooldown)
                {
                    return ClanEventState.cooldown;
                }
                // A run is finished once it sits in events_finished or its time is up; an
                // unparsable ended_at also gives 0 seconds left and so reads as finished.
                var finished = playerState.clan.events_finished != null && playerState.clan.events_finished.ContainsValue(eventData);
                return finished || getRemainDuration() <= 0 ? ClanEventState.finished : ClanEventState.activated;
            }
        }

        /// <summary>
        /// The id of the clan's run of the event, which the server takes as event_id; the ident while none runs.
        /// </summary>
        public string id
        {
            get { return eventData != null && !string.IsNullOrEmpty(eventData.id) ? eventData.id : ident; }
        }

        /// <summary>
        /// The points the battle brings for the boss's troop sets beaten: the progress points of each stage passed.
        /// </summary>
        public int getProgressPointsBySet(int setsKilled)
        {
            var sum = 0;
            if (template == null || template.stages == null) return sum;
            // Beating set i passes stage i, so stages worth 10, 20 and 30 with setsKilled 2 give
            // 30. Zero or negative sets give 0, and extra sets stop at the last stage.
            for (var i = 0; i < setsKilled && i < template.stages.Count; i++) sum += template.stages[i].progress_points;
            return sum;
        }

        public int getDuration()
        {
            return template == null ? 0 : template.duration;
        }

        /// <summary>
        /// Seconds until the run ends, by the server's clock; 0 without a run.
        /// </summary>
        public long getRemainDuration()
        {
            DateTime end;
            if (eventData == null || !DateTime.TryParseExact(eventData.ended_at, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                return 0;
            }
            var serverTime = TheGame.ioc.getClass<Server.IServerTime>();
            // serverOffset comes off the end time before it is compared with now: end 1000, offset
            // 10 and now 900 leave 90 seconds, and a past end clamps to 0.
            var remain = Common.Utils.dateTimeToUnixTimeStamp(end) - serverTime.serverOffset - Common.Utils.dateTimeToUnixTimeStamp(serverTime.now);
            return Math.Max(0, remain);
        }

        private int value { get { return eventData == null ? 0 : eventData.value; } }

        /// <summary>
        /// How many stages the clan's points have passed: 0 until the first goal is reached.
        /// </summary>
        public int getStageId()
        {
            var ranges = currentRanges;
            var stage = 0;
            // Each range's first stamp is the points that open it, so thresholds 0, 100, 250 and a
            // value of 120 stop at stage 1; the range at index 0 is never checked.
            if (ranges != null)
            {
                while (stage + 1 < ranges.Count && value >= stamp(ranges[stage + 1], 0)) stage++;
                return stage;
            }
            if (template == null || template.stages == null || template.stages.Count == 0) return 0;
            // Without ranges the goals are running sums: points 100, 150, 200 make goals 100, 250,
            // 450, and a value of 120 passes only the first, giving stage 1.
            var sum = template.stages[0].progress_points;
            while (stage + 1 < template.stages.Count && value >= sum) sum += template.stages[++stage].progress_points;
            return stage;
        }

        /// <summary>
        /// The points the current stage asks for (the last stage's when all are passed).
        /// </summary>
        public int getStageGoal()
        {
            var ranges = currentRanges;
            var stage = getStageId();
            if (ranges != null)
            {
                // The goal is the next range's threshold, clamped to the last range, so it stays
                // the last threshold at the final stage; 120 against 0, 100, 250 gives 250.
                return ranges.Count == 0 ? 0 : stamp(ranges[Math.Min(stage + 1, ranges.Count - 1)], 0);
            }
            if (template == null || template.stages == null) return 0;
            var sum = 0;
            // Sums the stages up to and including the current one, matching the sum getStageId
            // stopped at: 100 and 150 for stage 1 give 250.
            for (var i = 0; i <= stage && i < template.stages.Count; i++) sum += template.stages[i].progress_points;
            return sum;
        }

        public int getCurrentStageReward() { return stageValue(getStageId(), 2); }
        /// <summary>
        /// Stamp index 2 is the clan reward; the stage clamps to the last range, so at the final
        /// stage the next reward equals the current one.
        /// </summary>
        public int getNextStageReward() { return stageValue(getStageId() + 1, 2); }

        /// <summary>
        /// A member who scored gets the stage's additional reward.
        /// </summary>
        public int getAdditionalReward(string userId) { return userData(userId).diff > 0 ? stageValue(getStageId(), 1) : 0; }
        public int getNextAdditionalReward(string userId) { return userData(userId).diff > 0 ? stageValue(getStageId() + 1, 1) : 0; }
        public int getMyAdditionalReward() { return getAdditionalReward(playerId); }
        public int getMyNextAdditionalReward() { return getNextAdditionalReward(playerId); }

        public int getPlayerValue() { return userData(playerId).diff; }
        public int getPlayerAttack() { return userData(playerId).count; }

        private static string playerId { get { return TheGame.ioc.getClass<IPlayerState>().id; } }

        private ClanEventUserData userData(string userId)
        {
            ClanEventUserData data = null;
            if (eventData != null && eventData.data != null && userId != null) eventData.data.TryGetValue(userId, out data);
            // A member with no entry gets a fresh ClanEventUserData, so callers read its defaults
            // instead of null.
            return data ?? new ClanEventUserData();
        }

        private List<List<object>> currentRanges
        {
            get
            {
                if (template == null) return null;
                // Template ranges win. League tiers are used only when ranges are missing, and
                // they give null when the player has no league or the league has no tier.
                if (template.ranges != null || template.league_tiers == null) return template.ranges;
                var league = TheGame.ioc.getClass<ILeagueModel>().myLeague;
                return league != null && template.league_tiers.ContainsKey(league) ? template.getCurrentRanges(league) : null;
            }
        }

        private int stageValue(int stage, int index)
        {
            var ranges = currentRanges;
            return ranges == null || ranges.Count == 0 ? 0 : stamp(ranges[Math.Min(stage, ranges.Count - 1)], index);
        }

        private static int stamp(List<object> stamp, int index)
        {
            // A stamp missing the index or holding a non-convertible value counts as 0; longs,
            // doubles and numeric strings go through Convert.ToInt32.
            if (stamp == null || index >= stamp.Count || !(stamp[index] is IConvertible)) return 0;
            return Convert.ToInt32(stamp[index], CultureInfo.InvariantCulture);
        }

        private static GOClanEvent find(Dictionary<string, GOClanEvent> events, string id)
        {
            if (events == null) return null;
            GOClanEvent found;
            // A failed key lookup falls back to matching each run's ident, and the first match in
            // the dictionary's order wins.
            if (events.TryGetValue(id, out found)) return found;
            foreach (var item in events.Values)
            {
                if (item != null && item.ident == id) return item;
            }
            return null;
        }
    }
}
