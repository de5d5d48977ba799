namespace Data.GameObjects
{
    /// <summary>
    /// One enemy set of a battle; sets are fought one after another.
    /// </summary>
    public class HeroesPack
    {
        public GOHero[] heroes = new GOHero[0];
    }
}
