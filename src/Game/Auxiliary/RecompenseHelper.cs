/*
 * Turns raw reward or price data into RecompenseHelper objects, and lets callers combine and
 * inspect them. RecompenseParser accepts either a list of [name, value, quantity] entries or a
 * message dictionary read by dotted paths. List entries are dispatched by name in parseItem and
 * summed into the matching field, so repeated entries add up. RecompenseHelper holds signed scalar
 * amounts plus inventory and hero_exp dictionaries, and offers get and set through the Recompense
 * enum, Abs, addition and subtraction. getInfo then reduces a helper to flags, such as whether it
 * is empty, holds currency or has negative amounts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Common;
using Game.Gear;
using Game.Inventory;
using Game.Store;

namespace Game.Auxiliary
{
    /// <summary>
    /// Named by the CustomParser attribute on RecompenseHelper; it has no fields, so no state
    /// carries over between calls.
    /// </summary>
    public class RecompenseParser : ICustomParser
    {
        /// <summary>
        /// Regroups a flat item-id to count map into category to (item-id to count). Each key goes
        /// through Inventory.GeneralId before the lookup, but the original key is kept in the
        /// output. Returns null for null input.
        /// </summary>
        public static Dictionary<string, Dictionary<string,int>> inventoryByType(Dictionary<string,int> inventory)
        {
            if (inventory == null)
                return null;

            // Both libraries are resolved from the container on every call.
            var boosterLib = TheGame.ioc.getClass<ISimpleLibrary<Booster>>();
            var gearLib = TheGame.ioc.getClass<ISimpleLibrary<GearTemplate>>();

            var types = new Dictionary<string, Dictionary<string, int>>();
            foreach (var pair in inventory)
            {
                var invId = pair.Key;
                var id = Inventory.Inventory.GeneralId(invId);

                // The booster library is checked first, so an id found in both libraries is filed
                // as a booster.
                var type = boosterLib.itemById(id) != null
                    ? Inventory.Inventory.Booster
                    : (gearLib.itemById(id) != null ? Inventory.Inventory.Gear : null);

                // Items found in neither library are logged and left out of the result; the rest
                // of the map is still processed.
                if (type == null)
                {
                    UnityEngine.Debug.LogError("couldn't find item type for id " + id);
                    continue;
                }

                // Get or create the inner map for this category.
                Dictionary<string, int> typeDict;
                if (types.ContainsKey(type))
                    typeDict = types[type];
                else
                {
                    typeDict = new Dictionary<string, int>();
                    types.Add(type, typeDict);
                }
                // Keys of the source map are unique, so this Add cannot hit a duplicate.
                typeDict.Add(invId, pair.Value);
            }

            return types;
        }

        /// <summary>
        /// A List&lt;List&lt;object&gt;&gt; is parsed directly. A List&lt;object&gt; keeps only its
        /// elements that are themselves List&lt;object&gt;, so [["gold", 100], 5, ["exp", 20]]
        /// drops the 5 and yields gold 100 and exp 20. Any other input, including null, returns
        /// null.
        /// </summary>
        public object parse(object source)
        {
            var rec = source as List<List<object>>;
            if (rec != null)
                return parse(rec);
            var list = source as List<object>;
            if (list != null)
            {
                var prices = new List<List<object>>();
                foreach (var item in (source as List<object>))
                    if (item is List<object>)
                        prices.Add(item as List<object>);

                return parse(prices);
            }

            return null;
        }

        /// <summary>
        /// Builds a helper from a message dictionary by dotted path. Only exp, the wealth.* amounts
        /// listed here and inventory.by_type are read, so vip_points, hero_exp, clan_rating and
        /// stashApply keep their defaults. A field whose path is absent stays 0.
        /// </summary>
        public RecompenseHelper parse(Dictionary<string, object> userMessage)
        {
            var price = new RecompenseHelper();

            getCurrency(userMessage, "exp", ref price.exp);
            getCurrency(userMessage, "wealth.premium", ref price.premium);
            getCurrency(userMessage, "wealth.gold", ref price.gold);
            getCurrency(userMessage, "wealth.clan_points", ref price.clan_points);
            getCurrency(userMessage, "wealth.battle_points", ref price.battle_points);
            getCurrency(userMessage, "wealth.autobattle_points", ref price.autobattle_points);
            getCurrency(userMessage, "wealth.tech_points", ref price.tech_points);

            // The callback treats its argument as key/value pairs whose values are maps of item
            // key to count. Categories are flattened into one inventory map, so the same item
            // under two categories makes Add throw. Counts go through ToString and int.Parse.
            userMessage.forAllByPath(
                itemsByType =>
                {
                    foreach (var itemByType in itemsByType)
                        foreach (var item in (itemByType.Value as Dictionary<string, object>))
                            price.inventory.Add(Common.ObjectUtils.getFieldName(item.Key), int.Parse(item.Value.ToString()));
                },
                "inventory.by_type");

            return price;
        }

        /// <summary>
        /// Overwrites target only when the path yields a value. The cast is an unboxing cast, so
        /// the stored value must be a boxed int, not a long or a double.
        /// </summary>
        private static void getCurrency(Dictionary<string, object> userMessage, string path, ref int target)
        {
            var expValue = userMessage.firstByPath(path);
            if (expValue != null)
                target = (int)expValue;
        }

        /// <summary>
        /// Entries with fewer than two elements are skipped, and the first element must be a string
        /// name. isListEmpty reflects only whether the input had entries, not whether any were
        /// used: [["gold"]] gives isListEmpty false with every amount still 0.
        /// </summary>
        private RecompenseHelper parse(List<List<object>> price)
        {
            var result = new RecompenseHelper();
            for (var i = 0; i < price.Count; i++)
            {
                var item = price[i];
                if (item.Count < 2)
                    continue;
                var itemName = (string)item[0];
                parseItem(result, itemName, item);
            }

            result.isListEmpty = price == null || !price.Any();

            return result;
        }

        /// <summary>
        /// Lenient conversion: "12" gives 12 and 3.6 gives 4. Anything Convert.ChangeType rejects,
        /// such as "abc" or null, gives 0 instead of throwing.
        /// </summary>
        private static int getInt(object item)
        {
            try
            {
                var result = (int) Convert.ChangeType(item, typeof (int));
                return result;
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Adds a quantity under a string key, creating the key at 0 first. So ["inventory", "a",
        /// 2] followed by ["inventory", "a", 3] leaves a at 5. Unlike getInt, a quantity that
        /// cannot be converted throws here.
        /// </summary>
        private void addToDictionary(Dictionary<string, int> dictionary, object itemName, object itemQuantity)
        {
            var key = (string) itemName;
            var val = (int) Convert.ChangeType(itemQuantity, typeof (int));
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, 0);
            dictionary[key] += val;
        }

        /// <summary>
        /// Scalar kinds read itemRaw[1] and add it to the field. hero_exp and inventory also need a
        /// third element, the quantity, while the caller checks only for two. Names not listed,
        /// clan_rating among them, are logged and ignored.
        /// </summary>
        private void parseItem(RecompenseHelper price, string itemName, List<object> itemRaw)
        {
            switch (itemName)
            {
                case "exp":
                    price.exp += getInt(itemRaw[1]);
                    break;
                case "hero_exp":
                    addToDictionary(price.hero_exp, itemRaw[1], itemRaw[2]);
                    break;
                case "gold":
                    price.gold += getInt(itemRaw[1]);
                    break;
                case "premium":
                    price.premium += getInt(itemRaw[1]);
                    break;
                case "battle_points":
                    price.battle_points += getInt(itemRaw[1]);
                    break;
                case "autobattle_points":
                    price.autobattle_points += getInt(itemRaw[1]);
                    break;
                case "clan_points":
                    price.clan_points += getInt(itemRaw[1]);
                    break;
                case "tech_points":
                    price.tech_points += getInt(itemRaw[1]);
                    break;
                case "inventory":
                    addToDictionary(price.inventory, itemRaw[1], itemRaw[2]);
                    break;
                case "vip_points":
                    price.vip_points += getInt(itemRaw[1]);
                    break;
                // stash entries are accepted and discarded without logging.
                case "stash":
                    break;
                // Starting from null, the first append yields just the value; further entries are
                // joined with no separator.
                case "stash_apply":
                    price.stashApply += itemRaw[1].ToString();
                    break;
                default:
                    TheGame.ioc.getClass<ILog>().LogErrorFormat("RecompenseParser", "unknown itemName '{0}'", itemName);
                    break;
            }
        }
    }

    /// <summary>
    /// Mutable bag of signed amounts; negative values are reported by getInfo as hasMinus.
    /// ToString, + and - tolerate null dictionaries, since the public fields can be reassigned.
    /// </summary>
    [CustomParser(typeof (RecompenseParser))]
    public class RecompenseHelper
    {
        public int exp;
        /// <summary>
        /// Keyed by the second element of each hero_exp entry, with quantities summed per key.
        /// </summary>
        public Dictionary<string, int> hero_exp = new Dictionary<string, int>();
        public int gold;
        /// <summary>
        /// Item key to summed count; subtraction can leave zero or negative counts here.
        /// </summary>
        public Dictionary<string, int> inventory = new Dictionary<string, int>();
        public int premium;
        public int vip_points;
        public int clan_points;
        public int battle_points;
        public int autobattle_points;
        public int tech_points;
        public int clan_rating;
        /// <summary>
        /// Null until a stash_apply entry is parsed.
        /// </summary>
        public string stashApply;
        /// <summary>
        /// Set only by list parsing; the copy constructor, Abs, + and - never carry it over.
        /// </summary>
        public bool isListEmpty;

        public RecompenseHelper()
        {
        }

        /// <summary>
        /// A null source leaves every field at its default. Both dictionaries are copied into new
        /// instances, so changing the copy's counts does not touch the source. isListEmpty is not
        /// copied.
        /// </summary>
        public RecompenseHelper(RecompenseHelper recompense)
        {
            if (recompense == null)
                return;
            
            exp = recompense.exp;
            gold = recompense.gold;
            premium = recompense.premium;
            vip_points = recompense.vip_points;
            clan_points = recompense.clan_points;
            battle_points = recompense.battle_points;
            autobattle_points = recompense.autobattle_points;
            clan_rating = recompense.clan_rating;
            tech_points = recompense.tech_points;

            inventory = new Dictionary<string, int>(recompense.inventory);
            hero_exp = new Dictionary<string, int>(recompense.hero_exp);

            stashApply = recompense.stashApply;
        }

        /// <summary>
        /// Covers every enum member that holds a scalar. none, inventory and hero_exp have no
        /// single value and throw ArgumentOutOfRangeException.
        /// </summary>
        public int byType(Recompense type)
        {
            switch (type)
            {
                case Recompense.gold:
                    return gold;
                case Recompense.premium:
                    return premium;
                case Recompense.vip_points:
                    return vip_points;
                case Recompense.battle_points:
                    return battle_points;
                case Recompense.exp:
                    return exp;
			case Recompense.autobattle_points:
				return autobattle_points;
                case Recompense.clan_points:
                    return clan_points;
                case Recompense.clan_rating:
                    return clan_rating;
                case Recompense.tech_points:
                    return tech_points;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Returns a copy with each scalar made non-negative; inventory and hero_exp counts keep
        /// their signs. Math.Abs throws OverflowException for int.MinValue.
        /// </summary>
        public RecompenseHelper Abs()
        {
            var result = new RecompenseHelper(this);

            result.exp = Math.Abs(result.exp);
            result.gold = Math.Abs(result.gold);
            result.premium = Math.Abs(result.premium);
            result.vip_points = Math.Abs(result.vip_points);
            result.clan_points = Math.Abs(result.clan_points);
            result.battle_points = Math.Abs(result.battle_points);
            result.autobattle_points = Math.Abs(result.autobattle_points);
            result.clan_rating = Math.Abs(result.clan_rating);
            result.tech_points = Math.Abs(result.tech_points);

            return result;
        }


        /// <summary>
        /// Narrower than the getter: besides none, inventory and hero_exp, autobattle_points and
        /// clan_rating also fall to the default and throw.
        /// </summary>
        public void byType(Recompense type, int value)
        {
            switch (type)
            {
                case Recompense.gold:
                    gold = value;
                    break;
                case Recompense.premium:
                    premium = value;
                    break;
                case Recompense.vip_points:
                    vip_points = value;
                    break;
                case Recompense.battle_points:
                    battle_points = value;
                    break;
                case Recompense.clan_points:
                    clan_points = value;
                    break;
                case Recompense.exp:
                    exp = value;
                    break;
                case Recompense.tech_points:
                    tech_points = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lists only non-zero scalars and non-empty collections, in a fixed order. For example,
        /// exp 20 and gold 100 give "Recompense: exp=20; gold=100; " with a trailing space.
        /// Dictionary pairs are written count first, then key.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Recompense: ");

            if (exp != 0)
                builder.AppendFormat("exp={0}; ", exp);

            if (gold != 0)
                builder.AppendFormat("gold={0}; ", gold);

            if (premium != 0)
                builder.AppendFormat("premium={0}; ", premium);

            if (vip_points != 0)
                builder.AppendFormat("vip_points={0}; ", vip_points);

            if (battle_points != 0)
                builder.AppendFormat("battle_points={0}; ", battle_points);

		    if (autobattle_points != 0)
			    builder.AppendFormat("autobattle_points={0}; ", autobattle_points);

	        if (clan_points != 0)
		        builder.AppendFormat("clan_points={0}; ", clan_points);

            if (clan_rating != 0)
                builder.AppendFormat("clan_rating={0}; ", clan_rating);

            if (tech_points != 0)
                builder.AppendFormat("tech_points={0}; ", tech_points);

            if (inventory != null && inventory.Count != 0)
                builder.AppendFormat("inventory={0}; ", inventory.toString(pair => string.Format("{0} {1}", pair.Value, pair.Key)));

            if (hero_exp != null && hero_exp.Count != 0)
                builder.AppendFormat("hero_exp={0}; ", hero_exp.toString(pair => string.Format("{0} {1}", pair.Value, pair.Key)));

            if (!string.IsNullOrEmpty(stashApply))
                builder.AppendFormat("stashApply={0}; ", stashApply);

            return builder.ToString();
        }

        /// <summary>
        /// With one null operand the other operand itself is returned, not a copy; two nulls give
        /// null. Scalars add and inventory merges by key, so {gold 10, a:1} + {gold 5, a:2, b:1}
        /// gives gold 15, a:3, b:1. hero_exp and stashApply are not carried into the result.
        /// </summary>
        public static RecompenseHelper operator +(RecompenseHelper r1, RecompenseHelper r2)
        {
            if (r1 == null)
                return r2;
            if (r2 == null)
                return r1;

            var result = new RecompenseHelper
            {
                exp = r1.exp + r2.exp,
                gold = r1.gold + r2.gold,
                premium = r1.premium + r2.premium,
                vip_points = r1.vip_points + r2.vip_points,
                battle_points = r1.battle_points + r2.battle_points,
                autobattle_points = r1.autobattle_points + r2.autobattle_points,
                clan_points = r1.clan_points + r2.clan_points,
                clan_rating = r1.clan_rating + r2.clan_rating,
                tech_points = r1.tech_points + r2.tech_points
            };

            // result.inventory starts empty, so this first pass just copies r1's entries.
            if (r1.inventory != null)
            {
                foreach (var rInv in r1.inventory)
                {
                    if (!result.inventory.ContainsKey(rInv.Key))
                        result.inventory.Add(rInv.Key, rInv.Value);
                    else
                        result.inventory[rInv.Key] += rInv.Value;
                }
            }
            if (r2.inventory != null)
            {
                foreach (var rInv in r2.inventory)
                {
                    if (!result.inventory.ContainsKey(rInv.Key))
                        result.inventory.Add(rInv.Key, rInv.Value);
                    else
                        result.inventory[rInv.Key] += rInv.Value;
                }
            }

            return result;
        }


        /// <summary>
        /// A null r2 returns r1 itself, while a null r1 counts as empty, so the result is r2
        /// negated. Matching keys can reach 0 and stay: {a:3} - {a:1, b:2} gives a:2 and b:-2, and
        /// {a:1} - {a:1} keeps a:0. hero_exp and stashApply are dropped, as in +.
        /// </summary>
        public static RecompenseHelper operator -(RecompenseHelper r1, RecompenseHelper r2)
        {
            if (r2 == null)
                return r1;
            if (r1 == null)
                r1 = new RecompenseHelper();


            var result = new RecompenseHelper
            {
                exp = r1.exp - r2.exp,
                gold = r1.gold - r2.gold,
                premium = r1.premium - r2.premium,
                vip_points = r1.vip_points - r2.vip_points,
                battle_points = r1.battle_points - r2.battle_points,
                autobattle_points = r1.autobattle_points - r2.autobattle_points,
                clan_points = r1.clan_points - r2.clan_points,
                clan_rating = r1.clan_rating - r2.clan_rating,
                tech_points = r1.tech_points - r2.tech_points
            };


            if (r1.inventory != null)
            {
                foreach (var rInv in r1.inventory)
                {
                    if (!result.inventory.ContainsKey(rInv.Key))
                        result.inventory.Add(rInv.Key, rInv.Value);
                    else
                        result.inventory[rInv.Key] += rInv.Value;
                }
            }
            if (r2.inventory != null)
            {
                foreach (var rInv in r2.inventory)
                {
                    // Keys absent from r1 enter as negated counts.
                    if (!result.inventory.ContainsKey(rInv.Key))
                        result.inventory.Add(rInv.Key, -rInv.Value);
                    else
                        result.inventory[rInv.Key] -= rInv.Value;
                }
            }

            return result;
        }
    }

    public static class RecompenseHelperInfo
    {
        /// <summary>
        /// For null input only isEmpty is set, to true. hasClaimable covers gold, premium,
        /// vip_points and exp; hasCurrency leaves out exp and clan_rating; hasMinus checks exp but
        /// not clan_rating or inventory. Any non-empty inventory makes isEmpty false, even an entry
        /// left at 0 by subtraction. Example: exp 5 alone gives hasClaimable and hasExperience
        /// true, hasCurrency false and isEmpty false.
        /// </summary>
        public static RecompenseInfo getInfo(this RecompenseHelper recompense)
        {
            var result = new RecompenseInfo {isEmpty = true};

            if (recompense == null)
                return result;

            result.hasClaimable = recompense.gold != 0 ||
                                  recompense.premium != 0 ||
                                  recompense.vip_points != 0 ||
                                  recompense.exp != 0;
            result.hasCurrency = recompense.gold != 0 ||
                                 recompense.premium != 0 ||
                                 recompense.vip_points != 0 ||
                                 recompense.clan_points != 0 ||
                                 recompense.tech_points != 0 ||
                                 recompense.battle_points != 0 ||
                                 recompense.autobattle_points != 0;
            result.hasMinus = recompense.gold < 0 ||
                              recompense.premium < 0 ||
                              recompense.vip_points < 0 ||
                              recompense.clan_points < 0 ||
                              recompense.tech_points < 0 ||
                              recompense.battle_points < 0 ||
                              recompense.exp < 0 ||
                              recompense.autobattle_points < 0;
            result.hasRating = recompense.clan_rating != 0;

            result.hasExperience = recompense.exp != 0;
            result.hasInventory = recompense.inventory != null && recompense.inventory.Count != 0;
            result.hasHeroExperience = recompense.hero_exp != null && recompense.hero_exp.Count != 0;
            result.hasStash = !string.IsNullOrEmpty(recompense.stashApply);
            result.isEmpty = !result.hasExperience &&
                       !result.hasCurrency &&
                       !result.hasInventory &&
                       !result.hasHeroExperience &&
                       !result.hasStash &&
                       !result.hasRating;

            return result;
        }
    }
}
