/*
 * Extension methods that start portrait animations by setting named Animator parameters and
 * triggers. The upgrade and replace animations go through initUpgradeReplaceAnimator. On first use
 * it creates the overlay object under the portrait. It then shows the before hero at once and
 * stores the after hero in heroTo, which changeHeroToSaved applies when the portrait is next
 * enabled.
 */
using Data;
using Data.GameObjects;
using Game;
using Platform;
using UnityEngine;

namespace GameGUI
{
    public static class HeroPortraitAnimationExtension
    {
        /// <summary>
        /// Turns the animator on before setting Appear, since the other methods also enable it
        /// explicitly.
        /// </summary>
        public static void animateAppear(this HeroPortrait portrait)
        {
	        Animator animator = portrait.GetComponent<Animator>();
            animator.enabled = true;
            animator.SetBool("Appear", true);
        }

        public static void animateReplaced(this HeroPortrait portrait, object before, object after,
            bool rotateRight = true, bool flash = true, bool single = true, float speed = 1f)
        {
            // flash and speed are set before ResetArrowLayer and the start trigger; rotateRight
            // chooses between the forward and reverse start triggers.
            Animator animator = portrait.initUpgradeReplaceAnimator(before, after, single);
            animator.SetBool("ReplaceFlash", flash);
            animator.SetFloat("ReplacedSpeed", speed);

            animator.SetTrigger("ResetArrowLayer");
            animator.SetTrigger(rotateRight ? "ReplacedStart" : "ReplacedStartReverse");
        }

        public static void animateUpgraded(this HeroPortrait portrait, IHero before, IHero after, bool single = true)
        {
            Animator animator = portrait.initUpgradeReplaceAnimator(before, after, single);
            animator.SetTrigger("UpgradedStart");

            // The arrow shows only for a rise from a nonzero level, so 3 to 5 shows it and 0 to 1
            // does not.
            animator.SetBool("UpgradeArrow", before.level != 0 && before.level < after.level);

            // The trigger is named by the new enhance level, such as EnhanceStar_2, and fires on
            // any change, including a decrease.
            if (before.enhanceLevel != after.enhanceLevel)
            {
                animator.SetTrigger(string.Format("EnhanceStar_{0}", after.enhanceLevel));
            }
        }

        /// <summary>
        /// heroTo is set before initFromCast shows the before hero; single adds the GroupProceed
        /// trigger on top of the UPGRADE_REPLACE flag.
        /// </summary>
        private static Animator initUpgradeReplaceAnimator(this HeroPortrait portrait, object before, object after,
            bool single = true)
        {
            if (portrait.upgradeReplace == null)
            {
                portrait.addUpgradeReplace();
            }

            portrait.heroTo = after;
            portrait.initFromCast(before, HeroPortrait.HeroPortraitSize.Normal);

            Animator animator = portrait.GetComponent<Animator>();
            animator.enabled = true;
            if (single)
            {
                animator.SetTrigger("GroupProceed");
            }

            animator.SetBool("UPGRADE_REPLACE", true);

            return animator;
        }

        private static void addUpgradeReplace(this HeroPortrait portrait)
        {
            IResourceManager resourceManager = TheGame.ioc.getClass<IResourceManager>();
            //resource -> dupe -> defaults -> fillParent
            GameObject pref = resourceManager.getResource<GameObject>("GUI/Widgets/HeroPortraitUpgradeReplace");
            var replaceObject = pref.dupe();
            replaceObject.defaults(portrait.transform, "HeroPortraitUpgradeReplace");

            //uses small portrait position if theres no extra upgrade room
            if( portrait.experience == null )
	            replaceObject.GetComponent<RectTransform>().fillParent();
            else
            {
	            // The overlay is lifted by the experience bar's height, so a 20-unit bar gives
	            // offset (0, -20), anchored at the ending side.
	            float lift = -portrait.experience.GetComponent<RectTransform>().rect.height;
	            replaceObject.GetComponent<RectTransform>().fillParent(false, new Vector2(0, lift), GUIUtils.Slouch.Ending);
            }

            portrait.upgradeReplace = replaceObject;

            //triggers the start event that clears animator stuff
            portrait.disable();
            portrait.enable();
        }
    }
}
