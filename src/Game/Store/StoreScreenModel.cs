/*
 * Builds store item lists for each product category and runs purchases for them. Items come from
 * packs.json on disk, the booster library, clan store state and the platform store's product list.
 * Real-money products go through the purchase processor and then the platform store; items with an
 * in-game price are bought by server messages. While a request is pending, input is blocked under
 * BlockSender.ShopModel, and each path later releases that block. The model also reports the
 * cashback quest's status and stash rewards, and claims the quest through the quests model.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Data.Server.Clan;
using Data.Server.Game;
using GameGUI;
using Game.Auxiliary;
using Platform.Storage;
using Plugins.StoreCommon;
using Server;

namespace Game.Store
{
    public class StoreScreenModel : IDisposable
    {
        public const string BoostersFileName = "boosters.json";

        private const string LogTag = "StoreScreenModel";
        private const string NoProductsError = "No products info!";
        private const string PacksFileName = "packs.json";
        /// <summary>
        /// Stash keys read by getCashBack; it adds together whichever of the two entries are
        /// present.
        /// </summary>
        private const string StashGold = "buff_stash_gold";
        private const string StashPremium = "buff_stash_premium";
        /// <summary>
        /// Quest key that is checked in both the cooldown and current quest maps, and claimed
        /// through the quests model.
        /// </summary>
        private const string CashBackQuest = "quest_cashback";

        private readonly Platform.Store.IStoreBinding _store;
        private readonly IPlayerState _playerState;
        private readonly ISimpleDiskStorage _simpleStorage;
        private readonly IGameEffects _gameEffects;
        private readonly IServer _server;
        private readonly ILog _log;
        private readonly IPurchaseProcessor _purchaseProcessor;
        private readonly IGameController _gameController;
        private readonly TechTree.ITechTreeModel _techTreeModel;
        private readonly Quest.IQuestsModel _questsModel;

        public StoreScreenModel(Platform.Store.IStoreBinding store, IPlayerState playerState, ISimpleDiskStorage simpleStorage, IServer server, IGameEffects gameEffects, TechTree.ITechTreeModel techTreeModel, Quest.IQuestsModel questsModel,
            ILog log, IPurchaseProcessor purchaseProcessor, IGameController gameController)
        {
            _store = store;
            _playerState = playerState;
            _simpleStorage = simpleStorage;
            _server = server;
            _gameEffects = gameEffects;
            _log = log;
            _purchaseProcessor = purchaseProcessor;
            _gameController = gameController;
            _techTreeModel = techTreeModel;
            _questsModel = questsModel;

            // A finished or failed store purchase releases the input block taken in purchase,
            // because the store path has no completion callback of its own.
            _store.onProductPurchased += unblockInput;
            _store.onPurchaseError += unblockInput;
        }

        /// <summary>
        /// Matches the store's three-string event signature, ignores every argument and releases
        /// the shop input block. The getter builds a new lambda on every read.
        /// </summary>
        private Action<string, string, string> unblockInput
        {
            get { return (_, __, ___) => { _gameEffects.unblockInput(BlockSender.ShopModel); }; }
        }

        /// <summary>
        /// Releases any shop input block still held.
        /// </summary>
        public void Dispose()
        {
            _gameEffects.unblockInput(BlockSender.ShopModel);
            _store.onProductPurchased -= unblockInput;
            _store.onPurchaseError -= unblockInput;
        }

        /// <summary>
        /// Wraps a single offer as a placeholder with an empty store product, then lets
        /// requestProducts fill it in. Input stays blocked until requestProducts calls back.
        /// </summary>
        public void getOffer(Data.GameObjects.OfferData offerData, Action<IList<ProductWrapper>> onDone, Action onError)
        {
            _gameEffects.blockInput(false, null, BlockSender.ShopModel);

            var items = new List<ProductWrapper> { new ProductWrapper(offerData.id, null, null, offerData, default(StoreProduct), null, null) };
            requestProducts(items, new List<string> { offerData.product_id }, onDone, onError);
        }

        /// <summary>
        /// Checked in priority order: a cooldown beats an active quest, which beats an unlocked
        /// ship_gold_buff. Anything else is Locked, including a state with no quest data, because
        /// the buff check runs only inside the quests branch.
        /// </summary>
        public ShopCategoryStatus getCashBackStatus()
        {
            var quests = _playerState.state.quests;
            if (quests != null)
            {
                if (quests.on_cooldown != null && quests.on_cooldown.ContainsKey(CashBackQuest))
                    return ShopCategoryStatus.Cooldown;
                if (quests.current != null && quests.current.ContainsKey(CashBackQuest))
                    return ShopCategoryStatus.Available;
                var buffs = _playerState.state.tech_tree.buffs;
                if (buffs != null && buffs.ContainsKey("ship_gold_buff") && buffs["ship_gold_buff"].status == TechTreeBuffStatus.unlocked)
                    return ShopCategoryStatus.BuffActive;
            }

            return ShopCategoryStatus.Locked;
        }

        /// <summary>
        /// Starts from null and adds each stash entry it finds with the += operator, so it returns
        /// null when neither key exists.
        /// </summary>
        public RecompenseHelper getCashBack()
        {
            RecompenseHelper recompenseHelper = null;
            var stash = _playerState.state.stash;
            if (stash != null && stash.by_name != null)
            {
                if (stash.by_name.ContainsKey(StashGold))
                    recompenseHelper += stash.by_name[StashGold];
                if (stash.by_name.ContainsKey(StashPremium))
                    recompenseHelper += stash.by_name[StashPremium];
            }

            return recompenseHelper;
        }

        /// <summary>
        /// Returns the cooldown record of the cashback quest, or null when the quest is not on
        /// cooldown or no quest data exists.
        /// </summary>
        public GOPlayerCooldownQuest getCahBackCooldownDuration()
        {
            var quests = _playerState.state.quests;
            if (quests != null && quests.on_cooldown != null && quests.on_cooldown.ContainsKey(CashBackQuest))
            {
                return quests.on_cooldown[CashBackQuest];
            }

            return null;
        }

        public void claimCashBack(Action<RecompenseHelper> onDone)
        {
            // Failures are only logged under this model's tag; onDone is not called for them.
            _questsModel.onClaim(CashBackQuest, onDone, onError);
        }

        private void onError(string error)
        {
            _log.LogError(LogTag, error);
        }

        /// <summary>
        /// Only premium queries the platform store, and it answers later through requestProducts.
        /// Every other category calls onDone at once with local data. The gold, tech_points and
        /// ship categories all return the same unfiltered pack list. An unknown category throws.
        /// </summary>
        public void getStoreItems(ProductCategory category, Action<IList<ProductWrapper>> onDone, Action onError)
        {
            switch (category)
            {
                case ProductCategory.heroes:
                    onDone(readBoosters());
                    break;
                case ProductCategory.premium:
                {
                    // When the store is unavailable, this fails before input is blocked, so no
                    // block has to be released.
                    if (!_store.isAvailable())
                    {
                        onError?.Invoke();
                        return;
                    }

                    _gameEffects.blockInput(false, null, BlockSender.ShopModel);
                    var products = new List<string>();
                    var result = new List<ProductWrapper>();
                    // Boosters and packs are merged into one list, and both feed the same product
                    // lookup.
                    result.AddRange(readBoosters());
                    result.AddRange(readPacks());

                    // Items with a null or empty productId stay in the result, but their ids are
                    // not added to the list.
                    foreach (var productWrapper in result)
                    {
                        var productId = productWrapper.productId;
                        if (string.IsNullOrEmpty(productId))
                            continue;
                        products.Add(productId);
                    }

                    requestProducts(result, products, onDone, onError);
                    break;
                }
                case ProductCategory.clan:
                    onDone(getClanPacks());
                    break;
                case ProductCategory.gold:
                    onDone(readPacks());
                    break;
                case ProductCategory.tech_points:
                    onDone(readPacks());
                    break;
                case ProductCategory.auto_battle:
                    onDone(getAutobattlePacks());
                    break;
                case ProductCategory.ship:
                    onDone(readPacks());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each wrapper whose productId equals a store product's id is replaced by a new wrapper
        /// that carries that product and the pack's subscription. Unmatched wrappers are left as
        /// they were. productIds is only logged: matching scans the store's whole product list.
        /// </summary>
        private void requestProducts(List<ProductWrapper> result, IList<string> productIds, Action<IList<ProductWrapper>> onDone, Action onError)
        {
            _log.LogFormat(LogTag, "Getting products: {0}", productIds.toString());

            if (_store.getProducts() != null)
            {
                for (var i = 0; i < result.Count; i++)
                {
                    var it = result[i];
                    foreach (var data in _store.getProducts())
                    {
                        // A debug subscription pack can never match while subscriptions are
                        // unavailable, because this check skips every store entry for it.
                        if (it.isSubscription && it.pack.client.is_debug && !_gameController.subscriptionAvailable)
                            continue;

                        if (data.productId == it.productId)
                        {
                            // findSubscription returns null for boosters and offers, because their
                            // pack is null.
                            result[i] = new ProductWrapper(it.id, it.booster, it.pack, it.offer, data, null, findSubscription(it.pack));
                            _log.LogFormat(LogTag, "Product {0} for item {1}", data.title, it.id);
                            break;
                        }
                    }
                }

                // Input is released before onDone, so a callback that blocks input again keeps its
                // own block.
                _gameEffects.unblockInput(BlockSender.ShopModel);
                onDone(result);

            }
            else
            {
                // A null product list counts as a store failure. It is reported, input is
                // released, and onError is called if it is set.
                Flogs.SendErrorToFlog("PurchaseError", "Error", NoProductsError);
                _gameEffects.unblockInput(BlockSender.ShopModel);
                onError?.Invoke();
            }
        }

        /// <summary>
        /// Three paths are possible. A productId goes through the purchase processor and then the
        /// platform store. Otherwise a price is paid by a server message, chosen by which of
        /// booster, clan product or pack is set. An item with neither is logged. The store path
        /// releases input through the processor's failure callback or through the store event
        /// handlers subscribed in the constructor.
        /// </summary>
        public void purchase(ProductWrapper itemWrapper, Action<RecompenseHelper> onRecompense = null)
        {
            // A product purchase against the production server while the processor reports sandbox
            // is refused before input is blocked.
            if (!string.IsNullOrEmpty(itemWrapper.productId) && _gameController.isProdServer() && _purchaseProcessor.isSandbox())
            {
                MessageBoxWindow.showError("Error 14508");
                Flogs.SendErrorToFlog("PurchaseError", "Error", $"Error 14508 with product {itemWrapper.productId}");
                return;
            }

            _gameEffects.blockInput(false, null, BlockSender.ShopModel);
            if (!string.IsNullOrEmpty(itemWrapper.productId))
            {
                // The processor request runs first. The store purchase starts only in its success
                // callback, and its failure callback releases the block.
                _purchaseProcessor.sendRequest(itemWrapper.productId, itemWrapper.itemType, itemWrapper.id, itemWrapper.itemIdent, itemWrapper.product.currency, itemWrapper.product.price, itemWrapper.product.product, itemWrapper.product.priceTier, () =>
                {
                    // Item type, id, ident, local price and currency are serialized under a "data"
                    // key and sent as the store purchase payload.
                    var dict = new Dictionary<string, object> { { "item_type", itemWrapper.itemType }, { "item_id", itemWrapper.id }, { "item_ident", itemWrapper.itemIdent } , { "localprice", itemWrapper.product.androidPrice } , { "localcurrency", itemWrapper.product.currency } };
                    var serialized = new Dictionary<string, object> { { "data", dict } };
                    _store.purchaseProduct(itemWrapper.productId, TheGame.ioc.getClass<IJsonToDictionary>().serialize(serialized));
                }, () =>
                {
                    _gameEffects.unblockInput(BlockSender.ShopModel);
                });
            } else if (itemWrapper.price != null)
            {
                // When the player cannot pay, the block taken above is released at once.
                if (_playerState.state.canPayWithNotify(itemWrapper.price))
                {
                    if (itemWrapper.booster != null)
                    {
                        // The booster and clan callbacks ignore the server answer and only release
                        // input.
                        _server.sendMessage(new SMBoosterBuy(itemWrapper.id), x =>
                        {
                            _gameEffects.unblockInput(BlockSender.ShopModel);
                        });
                    } else if (itemWrapper.clanProduct != null)
                    {
                        // For clan products, itemWrapper.id is the list index string produced by
                        // getClanPacks.
                        _server.sendMessage(new SMClanStoreBuy(itemWrapper.id), (answer) =>
                        {
                            _gameEffects.unblockInput(BlockSender.ShopModel);
                        });
                    } else if (itemWrapper.pack != null)
                    {
                        _server.sendMessage(new SMPackBuy(itemWrapper.id), answer =>
                        {
                           if (onRecompense != null)
                           {
                               // The reward is read from the "pack_buy" event of the answer, and
                               // only when a caller passed onRecompense.
                               var eventMessage = ServerMessageUtility.getUserFromEvents(answer.eventList, "pack_buy");
                               var recompense = ServerMessageUtility.rewardFromUser(eventMessage);
                               onRecompense(recompense);
                           }
                
                           _gameEffects.unblockInput(BlockSender.ShopModel);
                        });
                    } else
                    {
                        _log.LogErrorFormat(LogTag, "don't know how to buy item '{0}'", itemWrapper.id);
                        _gameEffects.unblockInput(BlockSender.ShopModel);
                    }
                } else
                {
                    _gameEffects.unblockInput(BlockSender.ShopModel);
                }
            } else
            {
                _log.LogErrorFormat(LogTag, "don't know how to buy item '{0}'", itemWrapper.id);
                _gameEffects.unblockInput(BlockSender.ShopModel);
            }
        }

        /// <summary>
        /// itemWrapper.subscription must be set, as findSubscription does for subscription packs.
        /// The message is sent with no callback.
        /// </summary>
        public void claimSubscription(ProductWrapper itemWrapper)
        {
            _server.sendMessage(new SMSubscriptionClaim(itemWrapper.subscription.id));
        }

        /// <summary>
        /// Produces one wrapper for each booster library key, with no pack, offer or store product
        /// attached.
        /// </summary>
        private IList<ProductWrapper> readBoosters()
        {
            var result = new List<ProductWrapper>();
            var boosters = TheGame.ioc.getClass<ISimpleLibrary<Booster>>();

            foreach (var itemId in boosters.keys)
            {
                var booster = boosters.itemById(itemId);
                ProductWrapper productWrapper = new ProductWrapper(itemId, booster, null, null, default(StoreProduct), null, null);
                result.Add(productWrapper);
            }

            return result;
        }

        /// <summary>
        /// packs.json is read from disk on every call. Debug subscription packs are dropped while
        /// subscriptions are unavailable, and each pack gets its subscription info attached.
        /// </summary>
        private IList<ProductWrapper> readPacks()
        {
            var result = new List<ProductWrapper>();
            var packs = _simpleStorage.readObject<Packs>(PacksFileName);
            foreach (var itemPair in packs.objects)
            {
                if (itemPair.Value.is_subscription && itemPair.Value.client.is_debug && !_gameController.subscriptionAvailable)
                    continue;

                ProductWrapper productWrapper = new ProductWrapper(itemPair.Key, null, itemPair.Value, null, default(StoreProduct), null, findSubscription(itemPair.Value));
                result.Add(productWrapper);
            }

            return result;
        }

        /// <summary>
        /// Clan products carry no id in this wrapper, so the list index as a string, such as "0",
        /// "1", …, becomes the id that purchase sends in SMClanStoreBuy.
        /// </summary>
        private IList<ProductWrapper> getClanPacks()
        {
            var result = new List<ProductWrapper>();
            var clanProducts =  _playerState.state.clan.store.products;
            for (var i = 0; i < clanProducts.Count;i++)
            {
                ProductWrapper productWrapper = new ProductWrapper(i.ToString(), null, null, null, default(StoreProduct), clanProducts[i], null);
                result.Add(productWrapper);
            }

            return result;
        }

        /// <summary>
        /// Keeps only packs whose client category is "auto_battle". It applies no debug filter and
        /// does no subscription lookup.
        /// </summary>
        private IList<ProductWrapper> getAutobattlePacks()
        {
            var result = new List<ProductWrapper>();
            var packs = _simpleStorage.readObject<Packs>(PacksFileName);
            foreach (var itemPair in packs.objects)
            {
                var itemWrapper = new ProductWrapper(itemPair.Key, null, itemPair.Value, null, default(StoreProduct), null, null);

                if (itemWrapper.client.category == "auto_battle")
                    result.Add(itemWrapper);
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null pack or a pack that is not a subscription. A subscription pack
        /// always gets a wrapper. Its id and product come from the last library entry whose
        /// product_id matches, and its subscription is the player's active entry with that id, if
        /// there is one. With no matching library entry, subscriptionProduct stays null and the
        /// active scan is skipped.
        /// </summary>
        private SubscriptionWrapper findSubscription(Pack pack)
        {
            if (pack == null)
                return null;
            
            var subscriptionLibrary = TheGame.ioc.getClass<ISimpleLibrary<Subscription>>();
            SubscriptionWrapper result = null;
            if (pack.is_subscription)
            {
                result = new SubscriptionWrapper();
                for (int i = 0; i < subscriptionLibrary.keys.Count; i++)
                {
                    if (subscriptionLibrary.itemById(subscriptionLibrary.keys[i]).product_id == pack.product_id)
                    {
                        result.id = subscriptionLibrary.keys[i];
                        result.subscriptionProduct = subscriptionLibrary.itemById(subscriptionLibrary.keys[i]);

                    }
                }
                
                if(result.subscriptionProduct != null && _playerState.state.subscriptions != null && _playerState.state.subscriptions.active != null)
                    foreach (var subscription in _playerState.state.subscriptions.active)
                    {
                        if (subscription.Key == result.id)
                        {
                            result.subscription = subscription.Value;               
                        }
                    }
            }

            return result;
        }

    }
}
