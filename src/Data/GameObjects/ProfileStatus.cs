/*
 * Online, offline or banned state of a profile.
 */
namespace Data.GameObjects
{
    public enum ProfileStatus
    {
        online,
        offline,
        banned
    }
}
