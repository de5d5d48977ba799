/*
 * Extension methods that fill a HeroPortrait from a PlayerHero, a GOHero or a GOHeroTemplate,
 * recording it in portrait.hero and setting imageName. The PlayerHero path sets every stat, tints
 * by status, updates the experience and stamina bars and refreshes gear. The GOHero path hides
 * stats for unknown heroes and hides both bars. Each path renames the GameObject through setName,
 * so the name carries the hero and its state flags.
 */
using Common;
using Data;
using Data.GameObjects;
using Game;
using GameGUI.Windows.Gear;
using Platform;
using UnityEngine;

namespace GameGUI
{
    public static class HeroPortraitInitializingExtension
    {
	    public static void initFrom(this HeroPortrait portrait, PlayerHero playerHero)
	    {
		    string prevName = portrait.imageName;

		    portrait.hero = playerHero;
		    portrait.imageName = playerHero.goHero.HeroName;

		    var heroesLibrary = TheGame.ioc.getClass<IHeroesLibrary>();
		    bool isHeroUpgradable = playerHero.isUpgradable(heroesLibrary);

		    portrait.setLevel(playerHero.l);
		    portrait.setRarity(playerHero.goHero.Rarity);
		    portrait.setWeight(playerHero.goHero.Weight);
		    portrait.setEnhancement(playerHero.goHero.EnhanceLevel, playerHero.goHero.Rarity);

		    // Non-recovering heroes are reset to white only when there is no stamina bar or it
		    // reads fully recovered. An open hero is then tinted by level progress (0.4 gives
		    // intensity 0.4) and an on-duty hero is frozen, while a recovering hero keeps its
		    // current tint.
		    if (playerHero.status != GOHeroStatus.recovery)
		    {
			    if (portrait.stamina == null || portrait.stamina.recovered == 1)
			    {
				    portrait.colorize(Color.white, 1);
			    }
		    }

		    if (playerHero.status == GOHeroStatus.open)
		    {
			    portrait.colorize(Color.white, playerHero.levelProgressNormalized());
		    }
		    else if (playerHero.status == GOHeroStatus.on_duty)
		    {
			    portrait.colorize(GUIConstant.ColorFreeze, 1f);
		    }

		    setName(portrait.gameObject,
			    playerHero.goHero.HeroName,
			    playerHero.status == GOHeroStatus.recovery,
			    isHeroUpgradable,
			    isHeroUpgradable && playerHero.status == GOHeroStatus.open);

		    // A nice transition happens only when the image name changed, meaning a different hero
		    // rather than a refresh of the same one.
		    bool isNiceTransition = prevName != portrait.imageName;

		    if (portrait.experience != null)
		    {
			    portrait.experience.gameObject.SetActive(true);
			    portrait.experience.update(isNiceTransition);
		    }

		    if (portrait.stamina != null)
		    {
			    portrait.stamina.gameObject.SetActive(true);
			    portrait.stamina.update(isNiceTransition);
		    }
		    
		    portrait.updateGear(playerHero);
	    }

	    /// <summary>
	    /// Locked heroes hide the gear panel; others show the gear tier and the status that
	    /// IGearModel computes from the wrapped gear.
	    /// </summary>
	    public static void updateGear(this HeroPortrait portrait, PlayerHero playerHero)
	    {
		    if (!playerHero.isLocked())
		    {
			    var gearModel = TheGame.ioc.getClass<IGearModel>();
			    var fusedGear = gearModel.wrapHeroGear(playerHero.goHero);
			    var status = gearModel.gearStatus(fusedGear, playerHero.gear_level);

			    portrait.showGear(playerHero.gear_level, status);
		    }
		    else
		    {
			    portrait.toggleGear(false);
		    }
	    }

	    public static void initFrom(this HeroPortrait portrait, GOHero goHero)
		{
			portrait.hero = goHero;
			portrait.imageName = goHero.HeroName;

            // Unknown and unknown-pack heroes become non-interactive, with stats hidden and the
            // portrait material removed; packs also show their squad number.
            bool showInfoStats = !((goHero is GOHeroUnknown) || (goHero is GOHeroUnknownPack));
            portrait.interactable = showInfoStats;
            portrait.toggleAllStats(showInfoStats);
            portrait.toggleGear(showInfoStats);
            
			if( showInfoStats )
			{
				portrait.setLevel(goHero.Level);
				portrait.setEnhancement(goHero.EnhanceLevel, goHero.Rarity);
                portrait.setRarity(goHero.Rarity);
                portrait.setWeight(goHero.Weight);
				// Status None shows only the tier numeral, with no gear icon.
				portrait.showGear(goHero.GearLevel, GearStatus.None);
			}
			else
			{
				portrait.removeMaterial();
				switch( goHero )
				{
					case GOHeroUnknownPack packNum:
						portrait.showSquad(packNum.packNum);
						break;
				}
			}

            setName(portrait.gameObject, goHero.HeroName);
            if (portrait.experience != null)
            {
                portrait.experience.gameObject.SetActive(false);
            }
            if (portrait.stamina != null)
            {
                portrait.stamina.gameObject.SetActive(false);
            }
		}

		/// <summary>
		/// Only hero, imageName and the name are set; stats and bars are left as they were.
		/// </summary>
		public static void initFrom(this HeroPortrait portrait, GOHeroTemplate templateHero)
		{
			portrait.hero = templateHero;
			portrait.imageName = templateHero.ident;

			setName( portrait.gameObject, templateHero.ident );
		}

		/// <summary>
		/// Builds the same name as initFrom(PlayerHero) does, without touching anything else.
		/// </summary>
		public static void setName( GameObject portrait, PlayerHero playerHero )
		{
			var heroesLibrary = TheGame.ioc.getClass<IHeroesLibrary>();
			bool isHeroUpgradable = playerHero.isUpgradable(heroesLibrary);
			setName(portrait, 
				playerHero.goHero.HeroName, 
				playerHero.status == GOHeroStatus.recovery, 
				isHeroUpgradable, 
				isHeroUpgradable && playerHero.status == GOHeroStatus.open);
		}

		/// <summary>
		/// Hero Foo recovering and upgradable gives HeroPortrait_Foo_recovery_upgradable; the
		/// PlayerHero callers set activatable only for open heroes, so it never appears together
		/// with _recovery.
		/// </summary>
		private static void setName( GameObject portrait, string heroName, bool isRecovering = false, bool isUpgradable = false, bool isActivatable = false ) {
			portrait.name = $@"{HeroPortrait.NamePrefix}{heroName}{(isRecovering?"_recovery":string.Empty)}{(isUpgradable?"_upgradable":string.Empty)}{(isActivatable?"_activatable":string.Empty)}";
		}
	}
}
