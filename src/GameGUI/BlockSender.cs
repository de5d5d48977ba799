namespace GameGUI
{
    /// <summary>
    /// Who blocked the input, so each unblocks only its own block.
    /// </summary>
    public enum BlockSender
    {
        ScreenTransition,
        CameraTransition,
        BoosterScreen,
        ClanEvent,
        QuestAction,
        ShopModel,
        Task,
        TechTree
    }
}
