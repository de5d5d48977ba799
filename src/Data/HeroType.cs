namespace Data
{
    /// <summary>
    /// The battle hero's kind; cutscenes are picked by it.
    /// </summary>
    public enum HeroType
    {
        Swordsman,
        Bowman,
        Dartman,
        Pistolero,
        Rifleman,
        TwoPistolMan
    }
}
