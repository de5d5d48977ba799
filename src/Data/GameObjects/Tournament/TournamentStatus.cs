/*
 * Tournament states valued 0 to 3, with PreliminaryEnd set apart at 100.
 */
namespace Data.GameObjects.Tournament
{
    public enum TournamentStatus
    {
        Disabled,
        Available,
        Active,
        Finished,
        PreliminaryEnd = 100
    }
}
