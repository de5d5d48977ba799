/*
 * Lists the two kinds of clan event: boss and quest.
 */
namespace Game.Clan.Event
{
    public enum ClanEventType
    {
        boss,
        quest
    }
}
