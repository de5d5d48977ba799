/*
 * Quest states numbered 1 to 4, so the zero default matches no member.
 */
namespace Data.GameObjects
{
    public enum QuestStatus
    {
        available = 1,
        active,
        finished,
        completed
    }
}
