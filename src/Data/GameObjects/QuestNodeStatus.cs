/*
 * Progress state of a single quest node.
 */
namespace Data.GameObjects
{
    public enum QuestNodeStatus
    {
        inactive,
        active,
        finished,
        completed
    }
}
