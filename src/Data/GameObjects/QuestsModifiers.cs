/*
 * Quest modifiers; daily_quest_reset is the only member.
 */
namespace Data.GameObjects
{
    public enum QuestsModifiers
    {
        daily_quest_reset,
    }
}
