/*
 * Builds clan_store_buy from a string product id, which is parsed into the integer product_idx.
 */
namespace Data.Server.Clan
{
    public class SMClanStoreBuy : SMBase
    {
        public new const string CommandName = "clan_store_buy";

        public StoreBuyArgs args;

        public class StoreBuyArgs
        {
            public int product_idx;
        }

        public SMClanStoreBuy(string productId): base(CommandName)
        {
            // int.Parse throws on null, non-numeric or out-of-range text; "7" becomes 7.
            args = new StoreBuyArgs {product_idx = int.Parse(productId)};
        }
    }
}
