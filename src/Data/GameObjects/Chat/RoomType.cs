namespace Data.GameObjects.Chat
{
    /// <summary>
    /// Chat room kinds with spaced values; clan is 0 and therefore the default, and none is -1.
    /// </summary>
    public enum RoomType
    {
        none = -1,
        clan = 0,
        division = 10,
        @private = 20
    }
}
