/*
 * Level, enhance level, gear level and gear list of a hero, the shape that IGOHeroFactory.getHero
 * reads.
 */
using System.Collections.Generic;
using Data.GameObjects;

namespace Game
{
    public interface IHero
    {
        int level { get; }
        int enhanceLevel { get; }
        int gearLevel { get; }
        List<GearData> gearData { get; }
    }
}
