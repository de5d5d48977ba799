/*
 * Battle state kinds with fixed values 0 to 7, returned by IBattleState.getNextState to choose the
 * state that follows.
 */
namespace Game.Battle
{
    public enum BattleStateType
    {
        AlliesPresent     = 0,
        Dodge             = 1,
        Selector          = 2,
        Action            = 3,
        Neutral           = 4,
        End               = 5,
        EndLoop           = 6,
        PhaseEnd          = 7
    }
}
