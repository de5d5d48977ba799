using System.Collections.Generic;
using Data;
using Game.Auxiliary;

namespace Game.Store
{
    /// <summary>
    /// How a shop product is shown: its section, picture and layout.
    /// </summary>
    public class ProductClient
    {
        public string category;
        public bool is_debug;
        public string img_id;
        public int width_multi;
        public Dictionary<string, string> description;
        public string imitate;
        public List<int> available_item_tiers;
        public bool one_time;
        public int discount_rate;
        public string quest_for_free;
        public Position2D glow_pos;
        public Position2D image_size;
        public Position2D image_pos;
    }

    /// <summary>
    /// A pack from packs.json: bought for real money when it has a product id, else for its price.
    /// </summary>
    public class Pack
    {
        public string product_id;
        public bool is_subscription;
        public RecompenseHelper items;
        public RecompenseHelper price;
        public ProductClient client = new ProductClient();
    }

    public class Packs
    {
        public Dictionary<string, Pack> objects = new Dictionary<string, Pack>();
    }
}
