namespace Game.Store
{
    /// <summary>
    /// Shop sections; a product's client.category holds one of these names.
    /// </summary>
    public enum ProductCategory
    {
        heroes,
        premium,
        clan,
        gold,
        tech_points,
        auto_battle,
        ship,
        subscription
    }

    public enum ShopCategoryStatus
    {
        Locked,
        Available,
        Cooldown,
        BuffActive
    }
}
