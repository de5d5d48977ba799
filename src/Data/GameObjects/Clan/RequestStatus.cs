/*
 * Clan request states declared out of value order: numerically open is 0, candidate 1, apply 2,
 * and none is -1.
 */
namespace Data.GameObjects.Clan
{
    public enum RequestStatus
    {
        apply = 2,
        open = 0,
        reject = 3,
        candidate = 1,
        fail = 4,
        expired = 5,
        none = -1,
        requested = 6,
    }
}
