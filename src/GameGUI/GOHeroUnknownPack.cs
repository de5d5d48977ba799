/*
 * Hero named with the unknown-pack key that carries a pack number, which initFrom shows as a squad
 * label instead of stats; the factories number packs from 1.
 */
using Data.GameObjects;

namespace GameGUI
{
	public class GOHeroUnknownPack : GOHero
	{
		public int packNum;

		public GOHeroUnknownPack( int packNum ) {
			HeroName = HeroPortrait.UnknownPack;
			this.packNum = packNum;
		}
		
		public static GOHeroUnknownPack[] getTwo() {
			return new[] {new GOHeroUnknownPack( 1 ),new GOHeroUnknownPack( 2 )};
		}
		
		public static GOHeroUnknownPack[] getThree() {
			return new[] {new GOHeroUnknownPack( 1 ),new GOHeroUnknownPack( 2 ),new GOHeroUnknownPack( 3 )};
		}
	}
}
