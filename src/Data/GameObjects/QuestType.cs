namespace Data.GameObjects
{
    /// <summary>
    /// Kind of quest: daily quests come back each day, achievements once.
    /// </summary>
    public enum QuestType
    {
        achievement,
        daily
    }
}
