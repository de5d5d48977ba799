/*
 * Loads hero and faction templates and hero-wide settings from JSON in storage, then answers
 * lookups and price queries from them. update() reads heroes.json into a HeroesCatalogue and loads
 * each listed hero file from its dir. It tracks the largest stats at the top hero level, builds
 * the enhance tables, and reads factions.json the same way. At the end it publishes the
 * dictionaries, stamina settings and fuse prices. The catalogue classes are the targets readFile
 * fills through MergeObjectUtility. heroById, factionById, getFusePrice and getEnhancePrice read
 * the state update() leaves behind, so update() must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Requirements;

namespace Game
{
    /// <summary>
    /// Shape of heroes.json: list holds hero file names without the .json extension, each resolved
    /// under dir, and enhance is keyed "base", "level_1", "level_2" and so on.
    /// </summary>
    internal class HeroesCatalogue
    {
        public string dir = string.Empty;
        public List<string> list = new List<string>();
        public GOHeroTemplateParams default_params = new GOHeroTemplateParams();
        public Stamina stamina = new Stamina();
        public Dictionary<string, Enhance> enhance = new Dictionary<string, Enhance>();
        public GearConfig gear = new GearConfig();
    }

    /// <summary>
    /// Shape of factions.json; list entries are file names resolved under dir, like the heroes
    /// list.
    /// </summary>
    internal class FactionsCatalogue
    {
        public string dir = string.Empty;
        public List<string> list = new List<string>();
    }

    /// <summary>
    /// update() copies restore_time and free_time_left as they are. It replaces a zero min_price,
    /// max_price or battle_cost with 3, 100 or 25.
    /// </summary>
    internal class Stamina
    {
        public int restore_time;
        public int free_time_left;
        public int min_price;
        public int max_price;
        public int battle_cost;
        public Dictionary<string, int> maximum = new Dictionary<string, int>();
    }

    internal class GearConfig
    {
        public Price price = new Price();
    }

    public class Price
    {
        /// <summary>
        /// Maps a key to a list indexed by (int)GOHeroRarity, whose elements go to
        /// RecompenseParser. For gear prices the key is a gear level as a string; for enhance
        /// prices it is a Recompense name such as premium or battle_points.
        /// </summary>
        public Dictionary<string, List<object>> data = new Dictionary<string, List<object>>();
    }

    /// <summary>
    /// One enhance level: reqs supplies the hero level requirement, coef_by_level the bonuses, and
    /// price the cost of reaching this level.
    /// </summary>
    internal class Enhance
    {
        public List<Requirement> reqs = new List<Requirement>();
        public Dictionary<string, float> coef_by_level = new Dictionary<string, float>();
        public Price price = new Price();
    }

    public class HeroesLibrary : IHeroesLibrary
    {
        private const string LogTag = "HeroesLibrary";
        private const string HeroesFileName = "heroes.json";
        private const string FactionsFileName = "factions.json";
        private const string BaseEnhanceName = "base";
        private const string EnhanceLevelTemplate = "level_{0}";

        private Dictionary<int, Price> enhancePrice;
        private Dictionary<string, List<object>> fusePrice;
        private readonly ILog _log;
        private readonly IWritableStorage _storage;
        private readonly IJsonToDictionary _jsonToDict;
        /// <summary>
        /// Both stay null until update() runs and are swapped in whole on each update.
        /// </summary>
        private Dictionary<string, GOHeroTemplate> _heroes;
        private Dictionary<string, GOHeroTemplate> _factions;

        public HeroesLibrary(ILog log, IWritableStorage storage, IJsonToDictionary jsonToDict)
        {
            _log = log;
            _storage = storage;
            _jsonToDict = jsonToDict;
        }

        public int maximumHeroLevel { get; private set; }
        public GOHeroTemplateParams maximumParams { get; private set; }
        public int staminaPartRestoreTime { get; private set; }
        public int staminaFreeRestoreTime { get; private set; }
        public int minRestorePrice { get; private set; }
        public int maxRestorePrice { get; private set; }
        public int battleStaminaCost { get; private set; }
        public Dictionary<int, Dictionary<string, float>> enhanceBonuses { get; private set; }
        public Dictionary<int, int> enhanceLevelRequirement { get; private set; }
        public int maxEnhanceLevel { get; private set; }
        public int maxGearLevel { get; private set; }
        public IList<string> heroKeys { get; private set; }
        public int heroesCount { get; private set; }
        public GOHeroTemplateParams defaultParams { get; private set; }

        public Dictionary<string, GOHeroTemplate> factionsParams
        {
            get
            {
                return _factions;
            }
        }

        public Dictionary<string, int> maxStamina { get; private set; }

        /// <summary>
        /// Returns null for unknown ids; before update() has run, _heroes is still null and the
        /// lookup throws.
        /// </summary>
        public GOHeroTemplate heroById(string id)
        {
            GOHeroTemplate hero;
            if (_heroes.TryGetValue(id, out hero))
                return hero;
            return null;
        }

        public GOHeroTemplate factionById(string id)
        {
            GOHeroTemplate faction;
            if (_factions.TryGetValue(id, out faction))
                return faction;
            return null;
        }

        /// <summary>
        /// A missing gear level, a rarity index past the end of the list, or a parse failure all
        /// end in null, because every exception is swallowed.
        /// </summary>
        public RecompenseHelper getFusePrice(int gearLevel, GOHeroRarity rarity)
        {
            RecompenseHelper result;
            try
            {
                var prices = fusePrice[gearLevel.ToString()];
                var parser = new RecompenseParser();
                result = parser.parse(prices[(int)rarity]) as RecompenseHelper;
            }
            catch
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Gives the cost of going from enhanceLevel to enhanceLevel + 1, read from that next
        /// level's Price. With maxEnhanceLevel 3, level 2 reads the level 3 prices and level 3
        /// returns both outputs null. Exceptions are swallowed, so if battle points fail to parse,
        /// an already parsed premium stays set.
        /// </summary>
        public void getEnhancePrice(int enhanceLevel, GOHeroRarity rarity, out RecompenseHelper premium, out RecompenseHelper battlePoints)
        {
            premium = battlePoints = null;
            if (enhanceLevel >= maxEnhanceLevel)
                return;

            var parser = new RecompenseParser();
            try
            {
                var prices = enhancePrice[enhanceLevel + 1].data;
                int rarityIndex = (int)rarity;
                premium = parser.parse(prices[Recompense.premium.ToString()][rarityIndex]) as RecompenseHelper;
                battlePoints = parser.parse(prices[Recompense.battle_points.ToString()][rarityIndex]) as RecompenseHelper;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hero and faction dictionaries are built in locals and assigned only after both loops
        /// finish. Unreadable files are logged and skipped. A duplicate ident or faction value
        /// makes Dictionary.Add throw, which leaves _heroes and _factions unchanged.
        /// </summary>
        public void update()
        {
            var heroesCatalogue = readFile<HeroesCatalogue>(HeroesFileName);
            var heroes = new Dictionary<string, GOHeroTemplate>();
            maximumParams = new GOHeroTemplateParams();
            maximumHeroLevel = 0;
            foreach (var heroName in heroesCatalogue.list)
            {
                var heroPath = Path.Combine(heroesCatalogue.dir, heroName + ".json");
                var hero = readFile<GOHeroTemplate>(heroPath);
                if (hero == null)
                {
                    _log.LogErrorFormat(LogTag, "Can't read hero from file {0}", new object[] { heroPath });
                    continue;
                }
                // The first readable hero fixes the top level index: with 10 entries in levels it
                // is 9, and every later hero is read at that same index.
                if (maximumHeroLevel == 0)
                    maximumHeroLevel = hero.levels.Count - 1;
                heroes.Add(hero.ident, hero);
                updateMaximum(hero);
            }
            updateEnhance(heroesCatalogue.enhance);

            var factionsCatalogue = readFile<FactionsCatalogue>(FactionsFileName);
            var factions = new Dictionary<string, GOHeroTemplate>();
            foreach (var factionName in factionsCatalogue.list)
            {
                var factionPath = Path.Combine(factionsCatalogue.dir, factionName + ".json");
                var faction = readFile<GOHeroTemplate>(factionPath);
                if (faction == null)
                {
                    _log.LogErrorFormat(LogTag, "Can't read faction from file {0}", new object[] { factionPath });
                    continue;
                }
                // Factions are keyed by the string form of their faction value, not by file name.
                factions.Add(faction.faction.ToString(), faction);
            }

            _heroes = heroes;
            _factions = factions;
            defaultParams = heroesCatalogue.default_params;
            maxStamina = heroesCatalogue.stamina.maximum;
            staminaPartRestoreTime = heroesCatalogue.stamina.restore_time;
            staminaFreeRestoreTime = heroesCatalogue.stamina.free_time_left;
            // A zero counts as unset: min_price 0 logs an error and becomes 3.
            minRestorePrice = getValueOrDefault("min_price", heroesCatalogue.stamina.min_price, 3);
            maxRestorePrice = getValueOrDefault("max_price", heroesCatalogue.stamina.max_price, 100);
            battleStaminaCost = getValueOrDefault("battle_cost", heroesCatalogue.stamina.battle_cost, 25);
            updateFuseData(heroesCatalogue);
            heroKeys = new List<string>(_heroes.Keys);
            heroesCount = _heroes.Count;
        }

        /// <summary>
        /// Keeps the largest value seen for each stat. Three are read from levels[maximumHeroLevel]
        /// and pr from hero.parameters, so maximumHeroLevel must be set before the first call.
        /// </summary>
        private void updateMaximum(GOHeroTemplate hero)
        {
            maximumParams.d = Math.Max(maximumParams.d, hero.levels[maximumHeroLevel].d);
            maximumParams.hp = Math.Max(maximumParams.hp, hero.levels[maximumHeroLevel].hp);
            maximumParams.crit = Math.Max(maximumParams.crit, hero.levels[maximumHeroLevel].crit);
            maximumParams.pr = Math.Max(maximumParams.pr, hero.parameters.pr);
        }

        private int getValueOrDefault(string name, int value, int defaultValue)
        {
            if (value != 0)
                return value;
            _log.LogError(LogTag, name + " is 0", false);
            return defaultValue;
        }

        /// <summary>
        /// Expects the keys base, level_1 … level_N with no gaps. Four entries give maxEnhanceLevel
        /// 3 and read base, level_1, level_2 and level_3; a missing key throws
        /// KeyNotFoundException. Each level's hero level requirement is the first requirement whose
        /// entity is hero_level, or 0 when there is none.
        /// </summary>
        private void updateEnhance(Dictionary<string, Enhance> enhanceDictionary)
        {
            enhanceBonuses = new Dictionary<int, Dictionary<string, float>>();
            enhancePrice = new Dictionary<int, Price>();
            enhanceLevelRequirement = new Dictionary<int, int>();
            maxEnhanceLevel = enhanceDictionary.Count - 1;
            for (int level = 0; level <= maxEnhanceLevel; level++)
            {
                var enhanceName = level == 0 ? BaseEnhanceName : string.Format(EnhanceLevelTemplate, level);
                var enhance = enhanceDictionary[enhanceName];
                Common.Utils.AddOrReplace(enhancePrice, level, enhance.price);
                Common.Utils.AddOrReplace(enhanceBonuses, level, enhance.coef_by_level);
                var heroLevelReq = Common.Utils.find<Requirement>(enhance.reqs, reqs => reqs.entity == Requirement.Entity.hero_level);
                Common.Utils.AddOrReplace(enhanceLevelRequirement, level, heroLevelReq == null ? 0 : heroLevelReq.value);
            }
        }

        /// <summary>
        /// Price keys are parsed as integers, and a non-numeric key throws FormatException.
        /// maxGearLevel is the highest key minus one: keys 1, 2 and 5 give 4, and no keys give 0.
        /// </summary>
        private void updateFuseData(HeroesCatalogue heroesCatalogue)
        {
            fusePrice = heroesCatalogue.gear.price.data;
            var gearLevels = new List<string>(fusePrice.Keys).ConvertAll<int>(int.Parse);
            if (gearLevels.Count != 0)
            {
                gearLevels.Sort();
                maxGearLevel = gearLevels[gearLevels.Count - 1] - 1;
            }
            else
            {
                maxGearLevel = 0;
            }
        }

        /// <summary>
        /// Returns null both for empty text, which is logged, and for any parse or conversion
        /// exception, which is not.
        /// </summary>
        private T readFile<T>(string fileName) where T : class, new()
        {
            var text = _storage.readText(fileName);
            if (string.IsNullOrEmpty(text))
            {
                _log.LogError(LogTag, string.Format("Can't read data from file {0}", fileName), false);
                return null;
            }
            try
            {
                return Common.MergeObjectUtility.asObject<T>(_jsonToDict.parse(text, false));
            }
            catch
            {
                return null;
            }
        }
    }
}
