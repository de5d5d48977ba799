namespace Game.Battle
{
    /// <summary>
    /// Progress before and after a battle, out of max.
    /// </summary>
    public class ProgressRelative
    {
        public int previous;
        public int current;
        public int max;
    }
}
