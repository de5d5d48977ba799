/*
 * Static helpers for player level math, hero ordering, tournament state and string cleanup. The
 * level functions read experience thresholds from the game settings object. calculatePlayerLevel
 * climbs one level at a time and asks expForPlayerLevel for each next threshold; that function
 * checks a per-level override table before falling back to a cubic formula. The tournament helpers
 * chain: tournamentActive goes through statused, which hides a tournament's status until
 * server_is_ready is set.
 */
using System;
using Data;
using Data.Settings;
using Data.GameObjects.Clan;

namespace Data.GameObjects
{
    public static class GOUtils
    {
        public const string ServiceChar = ":";
        public const int maximumGrade = 4;
        public const int maxTeamHeroesCount = 3;

        public static int calculatePlayerLevel(long exp)
        {
            int x;
            long _cur, _next;
            calculatePlayerLevel(exp, out x, out _cur, out _next);
            return x;
        }

        /// <summary>
        /// Starts at level 1 with the level-2 threshold and climbs while exp reaches the next
        /// threshold. Example with base 100, step 10 and no overrides: exp 250 passes 100, then
        /// 220, and stops at 370, giving level 3, currentLvlExp 220 and nextLvlExp 370. Exp below
        /// the level-2 threshold, including a negative value, gives level 1 with currentLvlExp 0.
        /// </summary>
        public static void calculatePlayerLevel(long exp, out int level, out long currentLvlExp, out long nextLvlExp)
        {
            // Thresholds are read from settings on every call; nothing is cached here.
            PlayerExperienceSettings user_exp = TheGame.ioc.getClass<IGameSettingsServer>(false).settings.user_exp;
            level = 1;
            currentLvlExp = 0;

            // Level 2 uses its override if one exists, otherwise base, which is also what the
            // formula gives at level 2.
            if (!user_exp.@override.TryGetValue("2", out nextLvlExp))
                nextLvlExp = user_exp.@base;

            while (nextLvlExp <= exp)
            {
                level++;
                currentLvlExp = nextLvlExp;
                nextLvlExp = expForPlayerLevel(user_exp, level + 1);
            }
        }

        public static long expForPlayerLevel(PlayerExperienceSettings user_exp, int level)
        {
            if (user_exp.@override.ContainsKey(level.ToString()))
                return user_exp.@override[level.ToString()];

            // The cubic term n³−7n is always divisible by 6, so the integer division is exact.
            // After adding 1 it gives 0 at level 2, 2 at level 3 and 7 at level 4, so level 4
            // needs base*3 + step*7.
            return user_exp.@base * (level - 1) + user_exp.step * (((long)Math.Pow(level, 3) - 7 * level) / 6 + 1);
        }

        /// <summary>
        /// Orders by rarity, then faction, then ident; firstIdent must be non-null whenever the
        /// first two keys tie.
        /// </summary>
        public static int compareRarityFactionIdent(GOHeroRarity firstRarity, GOHeroRarity secondRarity,
            GOHeroFaction firstFaction, GOHeroFaction secondFaction, string firstIdent, string secondIdent)
        {
            int n = firstRarity.CompareTo(secondRarity);
            if (n == 0)
                n = firstFaction.CompareTo(secondFaction);
            if (n == 0)
                n = firstIdent.CompareTo(secondIdent);
            return n;
        }

        public static Tournament.TournamentStatus statused(this Tournament.GOTournamentData data)
        {
            // Reports the enum's 0 value until server_is_ready is set.
            return (Tournament.TournamentStatus)(data.server_is_ready ? data.status : 0);
        }

        public static bool tournamentActive(this Tournament.GOTournaments tournaments, string id)
        {
            if (tournaments == null || tournaments.available == null)
                return false;

            // False for a null container or map, for an unknown id, or for any status other than
            // Active.
            return tournaments.available.ContainsKey(id) && tournaments.available[id].statused() == Tournament.TournamentStatus.Active;
        }

        public static string clearServiceChars(this string target)
        {
            // Removes every colon; calling this on a null string throws.
            return target.Replace(ServiceChar, string.Empty);
        }
    }
}
