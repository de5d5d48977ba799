/*
 * Plain data for tournaments: a map of available tournaments by id, each with its status, score,
 * times, requirements, rewards and per-user entries. status is a raw int that GOUtils.statused
 * turns into a TournamentStatus; it reads as 0 until server_is_ready is set.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Requirements;

namespace Data.GameObjects.Tournament
{
    public class GOTournamentData
    {
        public string ident;

        public int status;

        public Dictionary<string, GOTournamentUser> users;

        public float score;

        public long start;

        public long join_time;

        public List<Requirement> requirements;


        public List<GOTournamentReward> rewards;


        public TournamentDataRewardsHelper tour_rewards;

        public bool server_is_ready;
    }

    public class GOTournamentUser
    {
        public int score;

        public int count;

        public int place;

        public int on_battle;

        public string message;

        /// <summary>
        /// Each log entry is an untyped list of values.
        /// </summary>
        public List<List<object>> battle_log;
    }

    public class GOTournaments
    {
        public Dictionary<string, GOTournamentData> available;
    }

    public class GOTournamentReward
    {
        public RecompenseHelper rewards;
        public int place;
    }
}
