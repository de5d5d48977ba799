/*
 * Builds localization key paths by formatting identifiers into slash-separated templates, grouped
 * by game area in nested static classes, and also holds fixed keys as constants. Only the day-name
 * properties resolve text: they fetch ILocalization from TheGame.ioc and look up one key per
 * weekday. Locked.ToTooltip maps selected lock-reason keys to tooltip identifiers. The plain
 * format methods turn a null identifier into an empty path segment.
 */
using System;
using System.Collections.Generic;
using Game.Inventory;
using Data.GameObjects;

namespace Data
{
    public static class LocPath 
    {
        public const string RarityKey = "target_rarity";
        public const string FactionKey = "target_faction";
        public const string NeedLocKey = "loc";
        public const string CountKey = "count";

        /// <summary>
        /// Each read builds a fresh array through DayNames with the short-name template, and
        /// nothing is cached.
        /// </summary>
        public static string[] DaysShort
        {
			get { return DayNames("day.{0}.short"); }
        }

        public static string[] DaysLong
        {
			get { return DayNames("day.{0}"); }
        }

		/// <summary>
		/// Returns seven names, with keys 1 through 6 first and key 0 last. With "day.{0}" the
		/// lookups run day.1, day.2 and so on to day.6, then day.0, so index 6 of the result holds
		/// day 0.
		/// </summary>
		static string[] DayNames(string pathFormat)
		{
			List<string> res = new List<string>();
			// The service is resolved from the container on every call, so it must be registered
			// before any day name is read.
			var loc = TheGame.ioc.getClass<ILocalization>();
			for (int i = 1; i < 7; i++)
			{
				var dayName = loc.localizedOrKey(string.Format(pathFormat, i));
				res.Add(dayName);
			}
			var zeroDayName = loc.localizedOrKey(string.Format(pathFormat, 0));
			res.Add(zeroDayName);
			return res.ToArray();
		}

        /// <summary>
        /// Holds three of the four key constants above; CountKey is not part of this array.
        /// </summary>
        public static readonly string[] InjectionKeys = new string[]
        {
            RarityKey, FactionKey, NeedLocKey
        };

        #region Hero

        public static class Hero
        {
			/// <summary>
			/// The enum overloads pass the name from ToString, so the key segment matches the enum
			/// member's declared spelling and case.
			/// </summary>
			public static string Rarity(GOHeroRarity rarity)
			{
				return Rarity(rarity.ToString());
			}

			public static string Faction(GOHeroFaction faction)
			{
				return Faction(faction.ToString());
			}

			public static string Rarity(string rarity)
			{
				return string.Format("hero/rarity/{0}", rarity);
			}
		
			public static string Faction(string faction)
			{
				return string.Format("hero/faction/{0}", faction);
			}

			public static string Name(string heroIdent)
			{
				// Name adds a _grade_1 suffix to the identifier, while Description uses its
				// argument as given: "x" gives "hero/hero/x_grade_1/name" but
				// "hero/hero/x/description".
				return string.Format("hero/hero/{0}_grade_1/name", heroIdent);
			}

            public static string Description(string heroName)
		    {
				return string.Format("hero/hero/{0}/description", heroName);
			}
		}		
		
		#endregion
		
		#region Tactics

		public static class Tactics
		{
		    public static string TacticName(string name, int level)
		    {
		        // The name and level are joined with an underscore: ("x", 2) gives
		        // "tactics/tactics/x_2/name".
		        return string.Format("tactics/tactics/{0}_{1}/name", name, level);
		    }

            public static string TacticParamName(string param)
		    {
                return string.Format("tactics/params/{0}", param);
		    }

            public static string TacticDescription(string tacticName)
		    {
				return string.Format("tactics/tactics/{0}/description", tacticName);
			}
		}
        
        #endregion

        #region Items

        public static class Item
        {
            public static string Name(ItemType itemType, string itemIdent)
            {
                // The ItemType value is formatted by its enum member name.
                return string.Format("item/{0}/{1}/name", itemType, itemIdent);
            }

            public static string NameUncolored(string itemIdent)
            {
                // Unlike Name, this path has no item type segment and sits under the dialog hover
                // rewards tree.
                return string.Format("dialog/hover/rewards/{0}/name", itemIdent);
            }

            public static string Description(ItemType itemType, string itemIdent)
            {
                return string.Format("item/{0}/{1}/description", itemType, itemIdent);
            }
        }

        #endregion

        #region RegionObjects

        public static class RegionObjects
        {
            public static string PvpBuildingName(string ident)
            {
                return string.Format("dialog/pvp_building/name/{0}", ident);
            }

            public static string EncounterName(string ident)
            {
                // Encounter titles and descriptions drop any region suffix from the identifier
                // before formatting.
                return string.Format("dialog/encounter/title/{0}", EncounterWithoutRegion(ident));
            }

            public static string EncounterDescription(string ident)
            {
                return string.Format("dialog/encounter/description/{0}", EncounterWithoutRegion(ident));
            }

            public static string BossName(string ident)
            {
                return string.Format("dialog/boss/title/{0}", ident);
            }

            public static string RegionName(string ident)
            {
                return string.Format("dialog/region_info/{0}/name", ident);
            }

            public static string RegionDescription(string ident)
            {
                return string.Format("dialog/region_info/{0}/description", ident);
            }

            /// <summary>
            /// Cuts the identifier at the first '@': "cave@north" becomes "cave", and an identifier
            /// with no '@' is returned unchanged. A null identifier throws NullReferenceException
            /// here.
            /// </summary>
            private static string EncounterWithoutRegion(string ident)
            {
                var regionStart = ident.IndexOf("@");

                if (regionStart != -1)
                    ident = ident.Substring(0, regionStart);

                return ident;
            }

			public static string WeeklyName = "dialog/weekly/title";
		}

        #endregion

        #region Locked

        public static class Locked
        {
            /// <summary>
            /// ByRegion and ClanEventNotAvailable hold the same key string, so a comparison against
            /// either one matches both.
            /// </summary>
            public const string ByLevel = "dialog/general/button/unlock_level";
            public const string ByStory = "dialog/general/button/unlock_story";
            public const string ByRegion = "dialog/general/button/unlock_region";
            public const string ByClan = "dialog/general/button/unlock_clan";
            public const string ByAdditionalEncounter = "dialog/general/button/restarting";
            public const string TournamentOverMessage = "pvp/tournament/message/over_message";
            public const string BattleUnavailable = "dialog/general/button/battle_unavailable";
            public const string BuildingLocked = "dialog/general/button/busy";
            public const string BuildingClosed = "dialog/pvp_building/button/shuffling";
            public const string ClanEventNotAvailable = "dialog/general/button/unlock_region";
            public const string EventBossOverMessage = "clan/event/boss/event_over_message";


            /// <summary>
            /// Compares by string content. Only BuildingClosed, BuildingLocked and
            /// TournamentOverMessage get their own tooltip ids, and every other reason, null
            /// included, falls through to "battle_unavailable".
            /// </summary>
            public static string ToTooltip(string reason)
            {
                if (reason == BuildingClosed)
                    return "pvp_building_closed";

                if (reason == BuildingLocked)
                    return "pvp_building_busy";

                if (reason == TournamentOverMessage)
                    return "tournament_over";

                return "battle_unavailable";
            }
        }

        #endregion

        #region PvP buildings

        public static class Building
        {
            public const string Progress = "dialog/pvp_building/progress";
            public const string Progress_Claim = "dialog/pvp_building/progress_claim";
        }

        #endregion

        #region Clan

        public static class Clan
        {
            public static class ClanWar
            {
                /// <summary>
                /// These are format templates; the caller fills {0} with string.Format.
                /// </summary>
                public const string LadderClanStatus = "clans/clans_ladder/{0}";
                public const string StatStatus = "clans/clan_war/statistics/status/{0}";
            }
        }

        #endregion

        #region HeroInfo

        public static class HeroInfo
        {
            public const string RecoveryAllDescription = "message/confirmation/recovery_all";
            public const string RecoveryHeroDescription = "message/confirmation/recovery";
        }

        #endregion

		#region Modificaton
		public static class Modifications
		{
			/// <summary>
			/// These are templates with a {0} placeholder for the caller to fill.
			/// </summary>
			public const string ModificationKey = "modification/{0}/name";
			public const string ModificationDescription = "modification/{0}/description";
		}
		#endregion
	}	
}
