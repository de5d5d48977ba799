/*
 * Fills its own transform with RewardItem widgets that show a RecompenseHelper: one per shown
 * currency type, one per non-zero inventory item and one per hero. Each setRewards call first
 * clears the existing children. It then creates currency widgets through checkCreatePanel, loot
 * through setLoot and hero experience through setHeroes. All three build widgets with createItem,
 * which places each new widget among the existing ones by its rank in _order. An optional second
 * RecompenseHelper supplies an additional amount for each widget, and an optional callback
 * receives every created RewardItem.
 */
using System;
using System.Collections.Generic;
using Data;
using Game;
using Game.Auxiliary;
using Game.Inventory;
using Game.Store;
using Platform;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace GameGUI
{
    public class RewardPanel : GUIView 
    {
        public enum ItemNameFormat
        {
            Count, // 7
            XCount, // x7
            XCountName // x7 Booster
        }

        /// <summary>
        /// Name of the prefab under the Resources path "GUI/Widgets/" that createItem instantiates
        /// for every widget; the RewardItemName setter only affects widgets created afterwards.
        /// </summary>
        [SerializeField]
        private string _rewardItemName = "RewardItem";
        /// <summary>
        /// Types listed here get RewardItem.Visual.Primary unless _preserveItemVisuals is set;
        /// _primary is checked before _secondary, so a type in both lists is primary.
        /// </summary>
        [SerializeField]
        private List<Recompense> _primary = new List<Recompense>();
        [SerializeField]
        private List<Recompense> _secondary = new List<Recompense>();
        /// <summary>
        /// Only setLoot reads this; currency and hero widgets ignore it.
        /// </summary>
        [SerializeField]
        private ItemNameFormat _itemNameFormat;
        /// <summary>
        /// When set, inventory widgets get a large background and every other type a small one;
        /// when clear, no background.
        /// </summary>
        [SerializeField]
        private bool _backgrounds;
        /// <summary>
        /// When set, createItem passes Visual.DontTouch and ignores both _primary and _secondary.
        /// </summary>
        [SerializeField]
        private bool _preserveItemVisuals;
        /// <summary>
        /// Together with showZeroForType, lets exactly one currency type appear with a zero amount,
        /// and only while showedTypes is empty.
        /// </summary>
        public bool showZero;
        public Recompense showZeroForType;
        /// <summary>
        /// Passed to RewardItem.update for currency widgets only; loot and hero text does not use
        /// it.
        /// </summary>
        public string rewardFormat;
        /// <summary>
        /// When non-empty, this acts as a whitelist for currency types: listed types are shown even
        /// at zero, and all others are skipped.
        /// </summary>
        public List<Recompense> showedTypes = new List<Recompense>();
        /// <summary>
        /// Checked after the other filters, so a type listed here stays hidden even if showedTypes
        /// also lists it.
        /// </summary>
        public List<Recompense> dontShowedTypes = new List<Recompense>();
        /// <summary>
        /// Zero or less means no cap. Only checkCreatePanel applies it, so loot and hero widgets
        /// are added without this check.
        /// </summary>
        public int maxShowedCount = 0;
        /// <summary>
        /// Display rank used by createItem: a new widget goes before the first existing widget
        /// whose type comes later in this list. setFirst reorders it per panel instance.
        /// </summary>
        private readonly List<Recompense> _order = new List<Recompense>
        {
            Recompense.gold,
            Recompense.premium,
            Recompense.vip_points,
            Recompense.autobattle_points, 
            Recompense.inventory,
            Recompense.exp,
            Recompense.hero_exp,
            Recompense.battle_points,
            Recompense.clan_rating,
            Recompense.tech_points
        };

        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        private readonly LazyInjection<ISimpleLibrary<Booster>> _boosterLibrary = new LazyInjection<ISimpleLibrary<Booster>>();
        private readonly LazyInjection<Platform.Storage.ISimpleDiskStorage> _simpleStorage = new LazyInjection<Platform.Storage.ISimpleDiskStorage>();

        public ItemNameFormat ItemNameFrmt
        {
            set { _itemNameFormat = value; }
        }

        public string RewardItemName
        {
            set { _rewardItemName = value; }
        }

        /// <summary>
        /// Loot will be showed by counts Example: x7 loot or 10, what loot
        /// </summary>
        /// <param name="reward"></param>
        public void setRewards(RecompenseHelper reward, Action<RewardItem> rewardItemAction = null)
        {
            // Same as the full overload with no additional helper, so every widget gets 0 as its
            // additional amount.
            setRewards(reward, null, rewardItemAction);
        }

        public void setRewardsWithoutLoot(RecompenseHelper reward, Action<RewardItem> rewardItemAction = null)
        {
            // Skips setLoot, so inventory entries get no widgets; hero experience is still shown.
            setRewards(reward, null, rewardItemAction, false);
        }

        /// <summary>
        /// Widgets are created in this order: currency, then loot, then heroes. Their final sibling
        /// order comes from _order, not from this call order.
        /// </summary>
        public void setRewards(RecompenseHelper reward, RecompenseHelper rewardAdditional, Action<RewardItem> rewardItemAction = null, bool wihtLoot = true)
        {
            // Removes widgets from a previous call so repeated calls don't stack.
            SceneUtils.destroyChildren(transform);

            // A null reward becomes an empty helper, so byType sees zero amounts. rewardAdditional
            // stays nullable, and every use below checks it.
            reward = reward ?? new RecompenseHelper();
            
            checkCreatePanel(Recompense.gold, reward, rewardAdditional, rewardItemAction : rewardItemAction);
            checkCreatePanel(Recompense.premium, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.exp, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.vip_points, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.battle_points, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.autobattle_points, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.clan_points, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.clan_rating, reward, rewardAdditional, rewardItemAction: rewardItemAction);
            checkCreatePanel(Recompense.tech_points, reward, rewardAdditional, rewardItemAction: rewardItemAction);

            if (wihtLoot)
            {
                setLoot(reward.inventory, rewardAdditional == null ? null : rewardAdditional.inventory, rewardItemAction);
            }

            setHeroes(reward.hero_exp, rewardAdditional == null ? null : rewardAdditional.hero_exp, rewardItemAction);
        }
        
        /// <summary>
        /// Moves the type to index 0 of _order, adding it if absent, since List.Remove then just
        /// returns false. Only widgets created afterwards are affected, so call this before
        /// setRewards.
        /// </summary>
        public void setFirst(Recompense first)
        {
            _order.Remove(first);
            _order.Insert(0, first);
        }

        public void clear()
        {
            SceneUtils.destroyChildren(transform);
        }

        public void setRewardFormat(string format)
        {
            rewardFormat = format;
        }

        private void setLoot(Dictionary<string, int> lootDict, Dictionary<string, int> lootDictAdditional, Action<RewardItem> rewardItemAction = null)
        {
            // Groups inventory ids by kind; a null result leaves the panel without loot widgets.
            Dictionary<string, Dictionary<string, int>> boosters = RecompenseParser.inventoryByType(lootDict);
            if (boosters == null)
            {
                return;
            }
            
            foreach (var booster in boosters)
            {
                foreach (var item in booster.Value)
                {
                    string itemId = item.Key;
                    int count = item.Value;

                    // Zero counts never produce a widget.
                    if (count == 0)
                    {
                        continue;
                    }
                    Booster itemDescr = null;
                    string tier = null;
                    if (booster.Key == Inventory.Booster)
                    {
                        // Boosters are looked up in the library. A non-empty client.imitate
                        // replaces the id used for the sprite, the localized name and the
                        // additional-amount lookup.
                        itemDescr = _boosterLibrary.instance.itemById(itemId);                    
                        itemId = string.IsNullOrEmpty(itemDescr.client.imitate) ? itemId : itemDescr.client.imitate;
                    }
                    else if(booster.Key == Inventory.Gear)
                    {
                        // Gear ids carry a tier: the tier part goes to showTier through int.Parse,
                        // and the general id is used for the sprite and the lookups.
                        tier = Inventory.TierId(itemId);
                        itemId = Inventory.GeneralId(itemId);
                    }
                    // Sprite comes from the "Items" bundle under the possibly remapped id.
                    Sprite sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "Items", itemId);
                    RewardItem itemReward = createItem(Recompense.inventory, sprite, itemId);

                    if (itemDescr != null)
                    {
                        itemReward.showTier(itemDescr.client.available_item_tiers);
                    }

                    if (booster.Key == Inventory.Gear)
                    {
                        itemReward.showTier(int.Parse(tier));
                    }

                    // Example for count 7: Count gives "7", XCount gives "x7", and XCountName
                    // gives "x7 " plus the localized booster name. With count 1, XCountName gives
                    // only the name.
                    string text;
                    switch (_itemNameFormat)
                    {
                        case ItemNameFormat.XCount:
                            text = string.Format("x{0}", count);
                            break;
                        case ItemNameFormat.XCountName:
                            string txt = _localization.instance.localizedOrKey(LocPath.Item.Name(ItemType.booster, itemId));
                             text = count == 1 ? txt : string.Format("x{0} {1}", count, txt);
                            break;
                        default:
                            text = count.ToString();
                            break;
                    }
                    // The additional amount is looked up by the final id, after booster or gear
                    // remapping; ids absent from the additional dictionary get 0.
                    if (lootDictAdditional != null && lootDictAdditional.ContainsKey(itemId))
                    {
                        itemReward.update(text, lootDictAdditional[itemId]);
                        
                    }
                    else
                    {
                        itemReward.update(text, 0);
                    }
                        
                    if (rewardItemAction != null)
                    {
                        rewardItemAction(itemReward);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one portrait widget per hero entry and shows the entry's value as text with an
        /// additional amount of 0. A null dictionary adds nothing.
        /// </summary>
        private void setHeroes(Dictionary<string, int> heroesDict, Dictionary<string, int> heroesDictAdditional, Action<RewardItem> rewardItemAction = null)
        {
            if (heroesDict == null)
            {
                return;
            }

            if (heroesDictAdditional != null && heroesDictAdditional.Count != 0)
            {
                throw new NotImplementedException();
            }

            foreach (var hero in heroesDict)
            {
                string heroId = hero.Key;
                var sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "HeroesPortraits", heroId);
                RewardItem itemReward = createItem(Recompense.hero_exp, sprite, heroId);
                // The portrait material is set after createItem has initialized the widget.
                itemReward.image.material = GUIConstant.Materials.portrait;
                itemReward.update(hero.Value.ToString(), 0);
                if (rewardItemAction != null)
                {
                    rewardItemAction(itemReward);
                }
            }
        }

        /// <summary>
        /// Decides whether one currency type gets a widget, then creates and fills it. Example:
        /// with showedTypes empty and a gold amount of 0, gold is skipped unless showZero is set
        /// with showZeroForType gold, or the additional helper has non-zero gold.
        /// </summary>
        private void checkCreatePanel(Recompense type, RecompenseHelper recompense, RecompenseHelper recompenseAdditional = null, 
            Sprite sprite = null, Action<RewardItem> rewardItemAction = null)
        {
            if (showedTypes.Count == 0)
            {
                if (recompense.byType(type) == 0)
                {
                    if (!showZero || (showZero && showZeroForType != type))
                    {
                        if (recompenseAdditional == null || recompenseAdditional.byType(type) == 0)
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                if (!showedTypes.Contains(type))
                {
                    return;
                }
            }

            if (dontShowedTypes.Contains(type))
            {
                return;
            }

            // childCount counts every child of the panel at that moment, not just currency
            // widgets.
            if (maxShowedCount > 0 && transform.childCount >= maxShowedCount)
                return;

            RewardItem reward = createItem(type, sprite);
            // The widget receives both amounts plus rewardFormat; an absent additional helper
            // counts as 0.
            reward.update(recompense.byType(type), rewardFormat, recompenseAdditional == null ? 0 : recompenseAdditional.byType(type));
            if (rewardItemAction != null)
            {
                rewardItemAction(reward);
            }
        }

        /// <summary>
        /// Instantiates the prefab under this panel and chooses its sprite, id, visual, background
        /// and sibling position before init. Callers then fill in text through update.
        /// </summary>
        private RewardItem createItem(Recompense type, Sprite sprite = null, string itemId = null)
        {
            RewardItem item = GameObject.Instantiate(Resources.Load<RewardItem>("GUI/Widgets/" + _rewardItemName));
            item.transform.SetParent(transform);
            // Position and scale are reset after reparenting so the widget sits at the panel's
            // origin at unit scale.
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;

            // Currency types always use their fixed GUIConstant sprite, overriding any sprite
            // passed in; inventory and hero_exp keep the caller's sprite.
            switch (type)
            {
                case Recompense.gold:
                    sprite = GUIConstant.SpriteGold;
                    break;
                case Recompense.premium:
                    sprite = GUIConstant.SpritePremium;
                    break;
                case Recompense.vip_points:
                    sprite = GUIConstant.SpriteVip;
                    break;
                case Recompense.exp:
                    sprite = GUIConstant.SpritePlayerExp;
                    break;
                case Recompense.battle_points:
                    sprite = GUIConstant.SpriteBattlePoints;
                    break;
                case Recompense.autobattle_points:
                    sprite = GUIConstant.SpriteAutoBattlePoints;
                    break;
                case Recompense.clan_points:
                    sprite = GUIConstant.SpriteClanPoints;
                    break;
                case Recompense.clan_rating:
                    sprite = GUIConstant.SpriteClanRating;
                    break;
                case Recompense.tech_points:
                    sprite = GUIConstant.SpriteTechPoints;
                    break;
            }
            // Every type other than inventory, hero_exp included, uses its enum name as the id.
            if (type != Recompense.inventory)
            {
                itemId = type.ToString();
            }

            // Priority: DontTouch when _preserveItemVisuals is set, then Primary, then Secondary,
            // else Normal.
            RewardItem.Visual visual = _preserveItemVisuals ? RewardItem.Visual.DontTouch : (_primary.Contains(type) ? RewardItem.Visual.Primary : (_secondary.Contains(type) ? RewardItem.Visual.Secondary : RewardItem.Visual.Normal));
            RewardItem.Background background = _backgrounds ? (type == Recompense.inventory ? RewardItem.Background.Large : RewardItem.Background.Small) : RewardItem.Background.None;

            // position counts the children passed before the first RewardItem ranked later in
            // _order. Example: children are gold then exp, and premium is added. Gold ranks
            // earlier, so position becomes 1; exp ranks later, so the scan stops and premium lands
            // between them.
            int position = 0;
            foreach (Transform child in transform)
            {
                var childItem = child.GetComponent<RewardItem>();
                if (childItem != null)
                {
                    if (_order.IndexOf(type) < _order.IndexOf(childItem.type))
                        break;
                }
                position++;
            }
            item.type = type;
            // Inventory widgets use the LootboxReward tooltip; every other type uses
            // RewardPanelTop.
            item.init(sprite, position, itemId, type == Recompense.inventory ? Tooltip.Type.LootboxReward : Tooltip.Type.RewardPanelTop, visual, background);
            return item;
        }
    }
}
