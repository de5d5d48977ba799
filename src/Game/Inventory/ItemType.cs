namespace Game.Inventory
{
    /// <summary>
    /// Kinds of inventory items; the name is part of an item's localization key.
    /// </summary>
    public enum ItemType
    {
        booster
    }
}
