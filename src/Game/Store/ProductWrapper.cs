using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game.Auxiliary;
using Plugins.StoreCommon;

namespace Game.Store
{
    /// <summary>
    /// One shop item: a booster, a pack, an offer or a clan product, with the store's product for it once known.
    /// </summary>
    public struct ProductWrapper
    {
        private static readonly ProductClient EmptyClient = new ProductClient();
        /// <summary>A clan product's server data has no client part; the clan shop lists it under its category.</summary>
        private static readonly ProductClient ClanClient = new ProductClient { category = "clan" };

        public readonly string id;
        public readonly Booster booster;
        public readonly Pack pack;
        public readonly OfferData offer;
        public readonly StoreProduct product;
        public readonly ClanStoreProduct clanProduct;
        public readonly SubscriptionWrapper subscription;

        public ProductWrapper(string id, Booster booster, Pack pack, OfferData offer, StoreProduct product, ClanStoreProduct clanProduct, SubscriptionWrapper subscription)
        {
            this.id = id;
            this.booster = booster;
            this.pack = pack;
            this.offer = offer;
            this.product = product;
            this.clanProduct = clanProduct;
            this.subscription = subscription;
        }

        /// <summary>
        /// The store's product id; null for items bought with game currency.
        /// </summary>
        public string productId
        {
            get { return pack != null ? pack.product_id : offer != null ? offer.product_id : null; }
        }

        public string itemType
        {
            get { return offer != null ? "offer" : pack != null ? "pack" : booster != null ? "booster" : "clan"; }
        }

        public string itemIdent
        {
            get { return offer != null && !string.IsNullOrEmpty(offer.ident) ? offer.ident : id; }
        }

        public RecompenseHelper price
        {
            get
            {
                return booster != null ? booster.price
                    : pack != null ? pack.price
                    : clanProduct != null ? clanProduct.price : null;
            }
        }

        public ProductClient client
        {
            get { return (pack != null ? pack.client : booster != null ? booster.client : clanProduct != null ? ClanClient : null) ?? EmptyClient; }
        }

        public bool isSubscription { get { return pack != null && pack.is_subscription; } }
        public bool oneTime { get { return client.one_time; } }
        public string questForFree { get { return client.quest_for_free; } }
        public Position2D glow_pos { get { return client.glow_pos; } }
        public Position2D image_size { get { return client.image_size; } }
        public Position2D image_pos { get { return client.image_pos; } }

        public int discountRate
        {
            get { return offer != null && offer.client != null ? offer.client.discount_rate : client.discount_rate; }
        }
    }

    /// <summary>
    /// A product as a shop card shows it.
    /// </summary>
    public class StoreEntry
    {
        public string itemId;
        public ProductWrapper wrapper;
        public ProductCategory category;
    }
}
