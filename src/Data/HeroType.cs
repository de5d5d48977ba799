using System;

namespace Data
{
    /// <summary>
    /// The battle hero's kind, a bit set: a cutscene hero may stand for several kinds, and
    /// sequences are picked by a shared bit.
    /// </summary>
    [Flags]
    public enum HeroType
    {
        Swordsman = 1,
        Bowman = 2,
        Dartman = 4,
        Pistolero = 8,
        Rifleman = 16,
        TwoPistolMan = 32
    }
}
