/*
 * Kinds of clan log entries; @event has value 0 and is escaped because event is a C# keyword.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanLogType
    {
        @event,
        boss,
        join,
        leave,
        kick,
        promote,
        reduce,
        war_finish,
        war_start,
        salary,
        none,
    }
}
