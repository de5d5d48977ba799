/*
 * Hero whose name is the unknown-hero key, so initFrom shows its portrait without stats; factories
 * return arrays of one or three new instances.
 */
using Data.GameObjects;

namespace GameGUI
{
	public class GOHeroUnknown : GOHero
	{
		public GOHeroUnknown() {
			HeroName = HeroPortrait.UnknownHero;
		}
		
		public static GOHeroUnknown[] getOne()
		{
			return new[] {new GOHeroUnknown()};
		}

		public static GOHeroUnknown[] getThree()
		{
			return new[] {new GOHeroUnknown(), new GOHeroUnknown(), new GOHeroUnknown()};
		}
	}
}
