/*
 * League movement outcome for a clan: promotion, stay or demotion.
 */
namespace Data.GameObjects.Clan
{
    public enum ClanLeagueState
    {
        promotion,
        stay,
        demotion
    }
}
