/*
 * Loads the clan settings from "clans.json" when constructed and holds them as a tree of plain
 * data classes under clanData. The constructor reads the file through the storage, turns the text
 * into a dictionary, and converts that dictionary into a ClanData object that replaces the default
 * instance. The nested classes only carry values: cooldowns, card request limits per rarity, clan
 * size and invite rules, stash time and limit ranges, clan war coefficients, and league and
 * division layout.
 */
using System.Collections.Generic;
using Core;
using Data;

public class ClanSettings {
    private const string FilePath = "clans.json";

    public ClanData clanData = new ClanData();

    /// <summary>
    /// Runs synchronously: the file is read and parsed before the constructor returns, so clanData
    /// is filled as soon as the object exists. The log argument is accepted but not used here.
    /// </summary>
    public ClanSettings(ILog log, IWritableStorage storage, IJsonToDictionary jsonToDict)
    {
        var text = storage.readText(FilePath);
        // Replaces the ClanData created by the field initializer; whatever the conversion returns
        // becomes the value.
        clanData = Common.MergeObjectUtility.asObject<ClanData>(jsonToDict.parse(text));
    }

    public class ClanData
    {
        public Cooldowns cooldowns;
        public CardRequestsSettings hero_request;
        public ClanSetting settings;
        public Stash stash;
        public ClanWarData war;
        public League league;
    }

    public class ClanSetting
    {
        public int size;
        public Game.Auxiliary.RecompenseHelper create_price;
        public int officiers_limit;
        public int req_level_invite;
    }

    public class Cooldowns
    {
        public int clan_hero_exp;
    }

    public class CardRequestsSettings
    {
        public int limit;
        public int limit_duration;
        public CardRarity rarity;
    }

    public class CardRarity
    {
        public CardDonateInfo common;
        public CardDonateInfo uncommon;
        public CardDonateInfo rare;
        public CardDonateInfo legendary;
        public CardDonateInfo epic;
    }

    public class CardDonateInfo
    {
        public int limit;
    }

    public class PriceInfo
    {
        public string type;
        public int count;
    }

    public class Stash
    {
        public List<string> time;
        /// <summary>
        /// Keyed by string; each entry gives a min, max and default float for that key.
        /// </summary>
        public Dictionary<string, StashLimit> limits;
    }

    public class StashLimit
    {
        public float min;
        public float max;
        /// <summary>
        /// The @ prefix escapes the C# keyword, so the field's name is plain default.
        /// </summary>
        public float @default;
    }

    public class ClanWarData
    {
        public int rating_range;
        public int position_range;
        public int max_prepared_time;
        public int min_prepared_time;
        public float clan_attack_coef_1;
        public float clan_attack_coef_2;
        public float clan_attack_coef_3;
        public int clan_attack_cost_min;
        public int duration;
        public float rating_steal_coef_1;
        public float rating_steal_coef_2;
        public float rating_steal_coef_3;
        public float rating_steal_coef_4;
        public float rating_steal_coef_5;
        public float stash_steal_coef_1;
        public float stash_steal_coef_2;
        public float stash_steal_coef_3;
        public int attack_time;
    }

    public class League
    {
        public string @default;
        public string duration;
        public int min_rank;
        public int max_rank;
        public int demotion;
        public int promotion;
        public int size;
        public int reshuffling_time;

        /// <summary>
        /// Division entries keyed by name; prev and next in each DivisionData hold string
        /// references to neighbouring divisions.
        /// </summary>
        public Dictionary<string, DivisionData> leagues;
    }

    public class DivisionData
    {
        public int storeSlots;
        /// <summary>
        /// Nullable, with -1 as the starting value, so code reading it can get -1, null or a parsed
        /// number.
        /// </summary>
        public int? promotion = -1;
        public int? demotion = -1;
        public string prev;
        public string next;
        public string color;
        public string img;
    }
}
