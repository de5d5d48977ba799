/*
 * League season phases: prepared, run and finished.
 */
namespace Data.GameObjects.League
{
    public enum SeasonStatus
    {
        prepared,
        run,
        finished
    }
}
