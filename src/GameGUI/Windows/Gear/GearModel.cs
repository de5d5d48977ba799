/*
 * A server-backed model for the gear system. It wraps raw gear data into GearWrapper objects
 * carrying template, slot, owned count, required count and status. It also sends hero-equip, craft
 * and fuse requests to the server. Owned quantities are read on each call from the player state's
 * gear map, which maps inventory ids to counts. Status is resolved in priority order Equipped,
 * Obtained, CraftableNow; the last is found by a recursive walk of crafting recipes that reserves
 * owned items and adds up the craft price. The constructor subscribes to changes under the gear
 * inventory path, and Dispose cancels that subscription.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.GameObjects;
using Data.Server.Game;
using Game;
using Game.Auxiliary;
using Game.Gear;
using Game.Inventory;
using Server;

namespace GameGUI.Windows.Gear
{
    public class GearModel : ServerModel, IGearModel
    {
        /// <summary>
        /// Raised on each tracked gear inventory change, before any onGearChanged calls for the
        /// same change.
        /// </summary>
        public event Action onGearInventoryChanged;
        public event Action<GearWrapper> onGearChanged;
        private const string LogTag = "GearModel";
        private const string GearInventoryPath = "inventory.by_type.gear";
        private readonly IServer _server;
        private readonly IPlayerState _playerState;
        private readonly IHeroesLibrary _heroesLibrary;
        private readonly IGOHeroFactory _goHeroesFactory;
        private readonly ISimpleLibrary<GearTemplate> _gearLibrary;
        private readonly ISimpleLibrary<HeroGearTemplate> _heroGearLibrary;

        public GearModel(
            ILog log,
            IServer server,
            IPlayerState playerState,
            IHeroesLibrary heroesLibrary,
            IGOHeroFactory goHeroesFactory,
            ISimpleLibrary<GearTemplate> gearLibrary,
            ISimpleLibrary<HeroGearTemplate> heroGearLibrary
        )
            : base(log, server, true)
        {
            _server = server;
            _playerState = playerState;
            _heroesLibrary = heroesLibrary;
            _goHeroesFactory = goHeroesFactory;
            _gearLibrary = gearLibrary;
            _heroGearLibrary = heroGearLibrary;

            // Dispose must cancel this with the same path and handler.
            stateChangeTrack(GearInventoryPath, onGearInventoryChangedListener);
        }


        public int maxGearLevel
        {
            get { return _heroesLibrary.maxGearLevel; }
        }


        public override void Dispose()
        {
            stateChangeTrackCancel(GearInventoryPath, onGearInventoryChangedListener);
            base.Dispose();
        }


        /// <summary>
        /// Wraps each of the hero's gear entries, using the list index as the slot. The hero's base
        /// crit chance is copied into each wrapper for the stats display, and the list is cached on
        /// the hero. A hero with null Gear gets an empty list.
        /// </summary>
        public List<GearWrapper> wrapHeroGear(GOHero hero)
        {
            var wrappedGear = new List<GearWrapper>();
            var gear = hero.Gear;
            if (gear != null)
            {
                for (int i = 0; i < gear.Count; i++)
                {
                    var data = gear[i];
                    var wrapper = wrapGear(data, i, true);
                    wrapper.heroCritChance = hero.BaseCritChance;
                    wrappedGear.Add(wrapper);
                }
            }
            hero.GearWrapped = wrappedGear;
            return hero.GearWrapped;
        }


        public GearWrapper wrapGear(GearData data, int slot, bool withStatus)
        {
            var wrapper = new GearWrapper(data);
            update(wrapper, slot, withStatus);
            return wrapper;
        }


        /// <summary>
        /// Without status, count and required stay unset. Recipe sub-items are wrapped this way
        /// inside canCraftOrHas, which itself runs during status resolution.
        /// </summary>
        private void update(GearWrapper wrapper, int slot, bool withStatus)
        {
            var template = _gearLibrary.itemById(wrapper.id);
            wrapper.template = template;
            wrapper.slot = slot;

            if (withStatus)
            {
                wrapper.status = getStatus(wrapper);
            }
        }


        /// <summary>
        /// Summarises a hero's gear. The result is Equipped only when every item is equipped and
        /// the hero is below max gear level. Otherwise it is Obtained if any item is obtained, else
        /// CraftableNow if any item is craftable now, else None. For example, at max level with all
        /// items equipped the result is None.
        /// </summary>
        public GearStatus gearStatus(List<GearWrapper> gear, int gearLevel)
        {
            if (gear.Count == 0)
            {
                return GearStatus.None;
            }
            if (gearLevel != maxGearLevel && !Utils.has(gear, item => item.status != GearStatus.Equipped))
            {
                return GearStatus.Equipped;
            }
            if (Utils.has(gear, item => item.status == GearStatus.Obtained))
            {
                return GearStatus.Obtained;
            }
            if (Utils.has(gear, item => item.status == GearStatus.CraftableNow))
            {
                return GearStatus.CraftableNow;
            }
            return GearStatus.None;
        }


        /// <summary>
        /// Only entries with a positive count are wrapped; slot -1 marks items not placed on a
        /// hero.
        /// </summary>
        public List<GearWrapper> inventory()
        {
            var gear = new List<GearWrapper>();
            var inventory = getGearInventory();
            foreach (var kv in inventory)
            {
                if (kv.Value < 1)
                {
                    continue;
                }
                var id = kv.Key;
                var wrapper = new GearWrapper(id);
                update(wrapper, -1, true);
                gear.Add(wrapper);
            }
            return gear;
        }


        /// <summary>
        /// Collects heroes whose gear template lists this item id and tier in the slots of any
        /// tier. Owned heroes come from player state; others are built by the factory with
        /// arguments 1 and 0. A hero is added once per matching tier, so the same hero can appear
        /// more than once.
        /// </summary>
        public List<GOHero> suitableHeroes(GearWrapper wrapper)
        {
            var heroesTemplates = _heroGearLibrary.keys;
            var heroesInventory = _playerState.state.heroes.by_id;
            var heroes = new List<GOHero>();

            for (int i = 0; i < heroesTemplates.Count; i++)
            {
                var id = heroesTemplates[i];
                var template = _heroGearLibrary.itemById(id);
                foreach (var kv in template.tier)
                {
                    var slots = kv.Value.slots;
                    if (!hasItem(slots, wrapper))
                    {
                        continue;
                    }
                    GOHero hero;
                    if (heroesInventory.ContainsKey(id))
                    {
                        hero = heroesInventory[id].goHero;
                    }
                    else
                    {
                        hero = _goHeroesFactory.getHero(id, 1, 0);
                    }
                    heroes.Add(hero);
                }
            }
            return heroes;
        }


        public void heroAddGear(string hero, int slot)
        {
            _server.sendMessage(new SMHeroAddGear(hero, slot));
        }


        /// <summary>
        /// onDone runs when the server answers; when it is null, the message is sent without a
        /// callback.
        /// </summary>
        public void gearCraft(string id, int tier, Action onDone)
        {
            if (onDone != null)
            {
                _server.sendMessage(new SMGearCraft(id, tier), answer => { onDone(); });
            }
            else
            {
                _server.sendMessage(new SMGearCraft(id, tier));
            }
        }


        public void heroFuse(string hero)
        {
            _server.sendMessage(new SMHeroFuse(hero));
        }


        /// <summary>
        /// True only with at least one item, every item equipped, and a level below maxGearLevel.
        /// </summary>
        public bool canFuse(int heroGearLevel, List<GearWrapper> gear)
        {
            var hasSuitableGear = gear.Count > 0 && !Utils.has(gear, item => item.status != GearStatus.Equipped);
            return hasSuitableGear && heroGearLevel < maxGearLevel;
        }


        /// <summary>
        /// Checks whether the wrapper's required quantity can be covered by owned stock plus
        /// crafting, and stores the summed price on the wrapper. With forceCraftOne, the item's own
        /// stock in the player state's gear map is set to zero during the check, so exactly one
        /// unit must be crafted. A non-zero stock is written back afterwards.
        /// </summary>
        public bool canCraftOrHas(GearWrapper wrapper, ref RecompenseHelper craftPrice, bool forceCraftOne = false)
        {
            var gear = getGearInventory();
            var reserved = new Dictionary<string, int>();
            int quantityWas = 0;
            if (forceCraftOne && gear.ContainsKey(wrapper.inventoryId))
            {
                quantityWas = gear[wrapper.inventoryId];
                gear[wrapper.inventoryId] = 0;
            }
            var quantity = forceCraftOne ? 1 : wrapper.required;
            var result = canCraftOrHas(wrapper, quantity, gear, reserved, ref craftPrice);
            wrapper.craftPrice = craftPrice;
            if (quantityWas != 0)
            {
                gear[wrapper.inventoryId] = quantityWas;
            }
            return result;
        }


        private void onGearInventoryChangedListener(string command, Dictionary<string, object> message)
        {
            if (onGearInventoryChanged != null)
            {
                onGearInventoryChanged();
            }
            SearchSimilarHero(message);
        }

        /// <summary>
        /// Raises onGearChanged for each owned gear id found as a substring of any changed key. The
        /// wrappers are built from the id alone, with no template, slot or status set.
        /// </summary>
        private void SearchSimilarHero(Dictionary<string, object> message)
        {
            var heroesInventory = getGearInventory();
            foreach (var key in Utils.keys(message))
            {
                foreach (var gearId in Utils.keys(heroesInventory))
                {
                    if (key.Contains(gearId))
                    {
                        var wrapper = new GearWrapper(gearId);
                        if (onGearChanged != null && onGearChanged != null)
                        {
                            onGearChanged(wrapper);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills count from the inventory, and required from the data's count (1 when the data has
        /// none), then resolves status. For example, with count 2, required 3 and a craftable item,
        /// the recursive check reserves the 2 owned and only needs to craft 1.
        /// </summary>
        private GearStatus getStatus(GearWrapper wrapper)
        {
            var inventory = getGearInventory();
            if (inventory.ContainsKey(wrapper.inventoryId))
            {
                wrapper.count = inventory[wrapper.inventoryId];
            }
            var withCount = wrapper.data as GearDataWithCount;
            if (withCount != null)
            {
                wrapper.required = withCount.count;
            }
            else
            {
                wrapper.required = 1;
            }
            if (wrapper.data != null && wrapper.data.equipped == 1)
            {
                return GearStatus.Equipped;
            }
            if (wrapper.count >= wrapper.required)
            {
                return GearStatus.Obtained;
            }
            if (!wrapper.craftable)
            {
                return GearStatus.None;
            }
            var craftPrice = new RecompenseHelper();
            if (canCraftOrHas(wrapper, ref craftPrice))
            {
                wrapper.craftPrice = craftPrice;
                return GearStatus.CraftableNow;
            }
            return GearStatus.None;
        }


        /// <summary>
        /// A recursive feasibility check that shares one reserved map across the whole recipe tree,
        /// so no owned item is counted for two branches. Craftable items first take whatever stock
        /// is still unreserved. Each missing unit then adds the craft price and recurses into every
        /// recipe entry with that entry's count. For example, stock 1 with quantity 3 reserves 1
        /// and walks the recipe twice.
        /// </summary>
        private bool canCraftOrHas(GearWrapper target, int quantity, Dictionary<string, int> gear,
            Dictionary<string, int> reserved, ref RecompenseHelper craftPrice)
        {
            string id = target.inventoryId;
            if (!target.craftable)
            {
                // Reserving before comparing makes earlier reservations of the same id count
                // against the stock.
                Utils.AddNotContains(reserved, id, 0);
                reserved[id] += quantity;
                int inGear = gear.ContainsKey(id) ? gear[id] : 0;
                return reserved[id] <= inGear;
            }
            if (gear.ContainsKey(id))
            {
                Utils.AddNotContains(reserved, id, 0);
                int inGear = gear[id];
                int alreadyReserved = reserved[id];
                int left = inGear - alreadyReserved;
                if (left > 0)
                {
                    left = Math.Min(left, quantity);
                    quantity -= left;
                    reserved[id] += left;
                }
            }
            var craft = target.templateTier.craft;
            var recipe = craft.reciped();
            for (int j = 0; j < quantity; j++)
            {
                craftPrice += craft.price;
                for (int i = recipe.Count, k = 0; k < i; k++)
                {
                    var data = recipe[k];
                    var subItem = wrapGear(data, -1, false);
                    // Stops at the first shortfall; craftPrice and reserved keep whatever was
                    // added up to that point.
                    if (!canCraftOrHas(subItem, data.count, gear, reserved, ref craftPrice))
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Returns the player state's gear map itself when present; otherwise it returns a new
        /// empty map, so every id reads as zero stock.
        /// </summary>
        private Dictionary<string, int> getGearInventory()
        {
            var byType = _playerState.state.inventory.by_type;
            if (byType != null && byType.ContainsKey(Inventory.Gear))
            {
                return byType[Inventory.Gear];
            }
            return new Dictionary<string, int>();
        }


        /// <summary>
        /// A slot matches only when both the item id and the tier are equal.
        /// </summary>
        private static bool hasItem(List<GearData> slots, GearWrapper wrapper)
        {
            return Utils.has(slots, item => item.item_id == wrapper.id && item.tier == wrapper.tier);
        }
    }
}
