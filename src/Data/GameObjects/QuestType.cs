namespace Data.GameObjects
{
    /// <summary>
    /// Kind of quest: daily quests come back each day; the others are shown as achievements.
    /// </summary>
    public enum QuestType
    {
        main,
        daily
    }
}
