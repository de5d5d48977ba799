/*
 * Internal ordering values: Ignore is -1, then Boosters at 0 up to NotificationQueue at 11.
 */
namespace Game
{
    internal enum Order
    {
        Ignore = -1,
        Boosters,
        LevelUp,
        CutsceneTalk,
        RegionComplete,
        ClanWarComplete,
        RateUs,
        Offers,
        RequestHeroComplete,
        CameraFly,
        Transporter,
        RaitingChanges,
        NotificationQueue
    }
}
