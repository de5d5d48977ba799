using Data;
using Data.GameObjects;

namespace GameGUI
{
    public static class HeroPortraitExtension
    {
        /// <summary>
        /// Shows the hero the object holds (a PlayerHero, GOHero or GOHeroTemplate) at the given
        /// size; anything else leaves the portrait as it is.
        /// </summary>
        public static void initFromCast(this HeroPortrait portrait, object hero, HeroPortrait.HeroPortraitSize size = HeroPortrait.HeroPortraitSize.Normal)
        {
            if (hero is PlayerHero)
                portrait.initFrom((PlayerHero)hero);
            else if (hero is GOHero)
                portrait.initFrom((GOHero)hero);
            else if (hero is GOHeroTemplate)
                portrait.initFrom((GOHeroTemplate)hero);
            else
                return;
            portrait.resizeInfoPanel(size);
        }

        /// <summary>
        /// Shows the portrait; with disable, it restarts the portrait's animations from its rest
        /// state.
        /// </summary>
        public static void enable(this HeroPortrait portrait)
        {
            portrait.gameObject.SetActive(true);
        }

        public static void disable(this HeroPortrait portrait)
        {
            portrait.gameObject.SetActive(false);
        }
    }
}
