/*
 * Clan ranks whose values rise with seniority, from none at -1 to leader at 100, so ranks can be
 * compared by value.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanMemberRank
    {
        clan_leader = 100,
        clan_first_assistant = 75,
        clan_officer = 50,
        clan_member = 0,
        none = -1,
    }
}
