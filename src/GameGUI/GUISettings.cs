/*
 * Groups the GUI's tuning values in one ScriptableObject asset: animation timing, plus primary,
 * ability, per-rarity and miscellaneous colors, each a serializable class so it shows as a nested
 * section in the inspector. The extension method looks up one rarity's color set from the list.
 */
using System.Collections.Generic;
using Data.GameObjects;
using UnityEngine;

namespace GameGUI
{
    public class GUISettings : ScriptableObject
    {
        public AnimationParameters animation;
        public PrimaryColors primaryColors;
        public AbilityColors abilityColors;
        public List<RarityColors> rarityColors;
        public MiscellaniosColors miscellaniosColors;
    }

    public static class GUISettingsExtension
    {
        /// <summary>
        /// Get RarityColors by rarity type
        /// </summary>
        public static RarityColors rarityColors(this GUISettings settings, GOHeroRarity rarity)
        {
            // List.Find returns the first entry whose rarity matches, or null when none does, so
            // callers must handle a rarity missing from the asset; a duplicate entry after the
            // first is never returned.
            return settings.rarityColors.Find(item => item.rarity == rarity);
        }
    }

    /// <summary>
    /// Holds two chaining thresholds, a delay in milliseconds and a progress fraction kept to 0..1
    /// by the inspector slider, plus the duration limits.
    /// </summary>
    [System.Serializable]
    public class AnimationParameters
    {
        [Tooltip("Start next group element animation when current played for value milliseconds")]
        public int startNextAfterMs;
        [Tooltip("Start next animation when current played progress is value")]
        [Range(0,1)]
        public float startNextAtProgress;
        public DurationParameters durationParameters;
    }

    [System.Serializable]
    public class PrimaryColors
    {
        public Color info;
        public Color action;
        public Color actionExtra;
        public Color paltry;
        public Color attention;
        public Color warning;
        public Color cooldown;
        public Color freeze;
        public Color disable;
    }

    /// <summary>
    /// Only percentPerSecond has a 0..1 slider; the minimum and maximum seconds carry no range
    /// attribute, so nothing here keeps the minimum below the maximum.
    /// </summary>
    [System.Serializable]
    public class DurationParameters
    {
        [Range(0, 1)]
        public float percentPerSecond;
        public float minimumChangeSeconds;
        public float maximumChangeSeconds;
    }

    /// <summary>
    /// Matched by its rarity field alone in rarityColors(), so each rarity needs its own entry in
    /// the list.
    /// </summary>
    [System.Serializable]
    public class RarityColors
    {
        public GOHeroRarity rarity;
        public Color textColor;
        public Color experienceBarBackColor;
        public Color experienceBarFillColor;
        public Color rarityBackColor;
        public Color levelBorder;
    }

    [System.Serializable]
    public class AbilityColors
    {
        public Color activeSpecialColor;
        public Color passiveSpecialColor;
    }
    
    [System.Serializable]
    public class MiscellaniosColors
    {
        public Color vipRewardsColor;
        public Color clanShopBackColor;
        public Color clanShopGlowColor;
        public Color subscriptionBackColor;
        public Color subscriptionGlowColor;
        public Color subscriptionHeaderColor;
        public Color offerContentBackColor;
        public Color windowContentBackColor;
        public Color windowContentGlowColor;
        public Color windowContentBackClaimColor;
        public Color windowContentGlowClaimColor;
        public Color windowContentOneTimeBackColor;
        public Color windowContentOneTimeGlowColor;
        public Color clanWarFriendPanelColor;
        public Color clanWarFoePanelColor;
    }
}
