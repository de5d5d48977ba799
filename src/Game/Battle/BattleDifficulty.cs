/*
 * Battle difficulty levels.
 */
namespace Game.Battle
{
    public enum BattleDifficulty
    {
        Easy,
        Normal,
        Hard
    }
}
