/*
 * Central store of GUI constants and shared assets: resource paths, colors, scale tables, sorting
 * values, and lazily loaded materials and settings. The first use of the class loads two sprite
 * sheets from Resources and reads eight colors from the GUISettings asset through the settings
 * property. Sprite properties return fixed positions in those sheets, and faction colors index a
 * hex table by enum value. The remaining assets are loaded from Resources on demand and cached in
 * static fields.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Game.ShipsBattle;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI {
    public static class GUIConstant {
        public const string BundlesSpritesPath = "Sprites";
        public const string ResourcesSpritesPath = "GUI/Sprites";
        public const string ButtonPrefabPath = "GUI/Button";
        public const string ButtonPricePrefabPath = "GUI/ButtonPrice";
        public const string DefaultAvatarName = "ava_default_1";

        /// <summary>
        /// Hex strings without a leading '#'. factionColor looks them up by the faction enum cast
        /// to int, so each position here must match an enum value. The six entries cover values 0
        /// to 5.
        /// </summary>
        public static readonly string[] FactionColors = new[] {
            "c0885a",
            "9ba134",
            "dc553f",
            "ffae06",
            "98969a",
            "90a0cd",
        };

        /// <summary>
        /// Both sheets are loaded once during type initialization. The sprite properties below read
        /// entries by fixed index, so they depend on the order LoadAll returns. Each one throws
        /// IndexOutOfRangeException if its sheet is too short, for example fewer than nine sprites
        /// for SpriteTechPoints.
        /// </summary>
        static readonly Sprite[] _Currencies = Resources.LoadAll<Sprite>("GUI/Sprites/player_icons");
        static readonly Sprite[] _ButtonSprites = Resources.LoadAll<Sprite>("GUI/Sprites/standard_buttons");

        /// <summary>
        /// These initializers read the settings property while the type is still initializing.
        /// _settings has no initializer of its own, so the asset loaded here is kept. If the asset
        /// is missing, settings is null and the first access to GUIConstant throws
        /// TypeInitializationException.
        /// </summary>
        public static readonly Color ColorInfo = settings.primaryColors.info;
        public static readonly Color ColorAction = settings.primaryColors.action;
        public static readonly Color ColorActionExtra = settings.primaryColors.actionExtra;
        public static readonly Color ColorPaltry = settings.primaryColors.paltry;
        public static readonly Color ColorAttention = settings.primaryColors.attention;
        public static readonly Color ColorWarning = settings.primaryColors.warning;
        public static readonly Color ColorCooldown = settings.primaryColors.cooldown;
        public static readonly Color ColorFreeze = settings.primaryColors.freeze;
        public static readonly Color ColorBoss = GUIUtils.hexToColor("60418a");
        public static readonly Color DefendersTournamentInfo = GUIUtils.hexToColor("fca300");
        public static readonly Color DefendersShipsInfo = GUIUtils.hexToColor("2e5aab");
        public static readonly Color DefendersClanInfo = GUIUtils.hexToColor("770082");
        public static readonly Color ColorBuffPlayer = GUIUtils.hexToColor("34b000ff");
        public static readonly Color ColorBuffEnemy = GUIUtils.hexToColor("d00000ff");

        public static readonly Color ColorInfoAdditional = GUIUtils.hexToColor("53DAFFFF");
        public static readonly Color ColorActionAdditional = GUIUtils.hexToColor("53FF0CFF");
        public static readonly Color ColorWarningAdditional = GUIUtils.hexToColor("FF1C1CFF");

        /// <summary>
        /// Three colors chosen by position, so any index outside 0 to 2 throws.
        /// </summary>
        public static readonly Color[] DifficultyColors = new[] {
            GUIUtils.hexToColor("#ade32b"),
            GUIUtils.hexToColor("#ffffff"),
            GUIUtils.hexToColor("#D00000FF"),
        };

        public static readonly Color[] HeadersColors = new[] {
            GUIUtils.hexToColor("#200023"),
            GUIUtils.hexToColor("#001424"),
            GUIUtils.hexToColor("#1e0700"),
            GUIUtils.hexToColor("#160a30"),
        };

        /// <summary>
        /// Scale factors keyed by the listed ids. For an id not listed, the indexer throws
        /// KeyNotFoundException and TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<string, float> BoosterScale = new Dictionary<string, float> {
            {"gold", 1.3f},
            {"premium", 1f},
            {"booster_01", 1.6f},
            {"booster_02", 1.5f},
            {"booster_03", 1.4f},
            {"booster_04", 1.4f},
            {"booster_05", 1.3f},
        };
        
        /// <summary>
        /// Holds one entry for each listed HeroPortraitSize, from 0.7 for Small up to 1 for Normal.
        /// Any other size has no entry.
        /// </summary>
        public static readonly Dictionary<HeroPortrait.HeroPortraitSize, float> HeroPortraitScale = new Dictionary<HeroPortrait.HeroPortraitSize, float> {
            {HeroPortrait.HeroPortraitSize.Small, 0.7f},
            {HeroPortrait.HeroPortraitSize.MediumSmall, 0.75f},
            {HeroPortrait.HeroPortraitSize.Medium, 0.76f},
            {HeroPortrait.HeroPortraitSize.MediumNormal, 0.8f},
            {HeroPortrait.HeroPortraitSize.Normal, 1f},
        };

        public static readonly Color PlayerClanColor = GUIUtils.hexToColor("309a044b");
        public static readonly Color OtherOurClanColor = GUIUtils.hexToColor("00bff34b");
        public static readonly Color OtherEnemyClanColor = GUIUtils.hexToColor("9e0b0f4b");
        
        public static readonly Color PlayerHeadClanColor = GUIUtils.hexToColor("309a04");
        public static readonly Color OtherHeadClanColor = GUIUtils.hexToColor("04b1e1");

        public static readonly Color DeleteColor = GUIUtils.hexToColor("7C8384FF");
        public static readonly Color LeaderRankColor = GUIUtils.hexToColor("FFA500FF");
        public static readonly Color AssistantRankColor = GUIUtils.hexToColor("FFD26EFF");
        public static readonly Color MemberRankColor = GUIUtils.hexToColor("969696FF");

        public static readonly Color CheckedElement = GUIUtils.hexToColor("35991AFF");
        public static readonly Color UnCheckedFlag = GUIUtils.hexToColor("b7b7b7");

        /// <summary>
        /// Extension method that casts the faction to int and parses the matching hex entry. For
        /// example, value 2 gives "dc553f". A value below 0 or above 5 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Color factionColor(this GOHeroFactionWithRandom faction) {
            return GUIUtils.hexToColor(FactionColors[(int) faction]);
        }

        /// <summary>
        /// Shares the table with the overload above, so both enums must give the same number to the
        /// same faction.
        /// </summary>
        public static Color factionColor(this GOHeroFaction faction) {
            return GUIUtils.hexToColor(FactionColors[(int) faction]);
        }

        /// <summary>
        /// Values passed to GUIUtils.sort. GUICanvasSetter uses RegionCanvas (20), and
        /// GUICanvasGlobalContainer uses GlobalCanvas (30) and BlockingObjects (70).
        /// </summary>
        public enum Sorting {
            RegionCanvas = 20,
            GlobalCanvas = 30,
            CurrencyDiff = 35,
            hero_portraitInfoContextMenuTargeObject = 40,
            hero_portaitInfoContextMenu = 41,
            hero_portrait_info_button = 42,
            TutorialArrow = 50,
            Tooltip = 60,
            BlockingObjects = 70,
            SplashScreen = 90,
            MessageBoxWindow = 100,
        }

        /// <summary>
        /// Each property loads its material from Resources on first read and caches it. Unity's
        /// null check treats destroyed objects as null, so a destroyed material or a failed load is
        /// retried on the next read. A missing asset returns null.
        /// </summary>
        public static class Materials {
            private const string MaterialsFolder = "GUI/Materials/";

            static Material _desaturated;
            static Material _portrait;
            static Material _portraitEpic;
            static Material _ribbonBack;

            static Material _TMProOutlineEpic;
            static Material _TMProOutlineEpicThin;

            public static Material desaturated {
                get {
                    if (_desaturated == null) {
                        _desaturated = Resources.Load<Material>($"{MaterialsFolder}Pirates_UI_Desaturated");
                    }

                    return _desaturated;
                }
            }

            public static Material portrait {
                get {
                    if (_portrait == null) {
                        _portrait = Resources.Load<Material>($"{MaterialsFolder}Pirates_UI_HeroPortrait");
                    }

                    return _portrait;
                }
            }

            public static Material portraitEpic {
                get {
                    if (_portraitEpic == null) {
                        _portraitEpic = Resources.Load<Material>($"{MaterialsFolder}Pirates_UI_EpicHeroPortrait");
                    }

                    return _portraitEpic;
                }
            }

            public static Material ribbonBack {
                get {
                    if (_ribbonBack == null) {
                        _ribbonBack = Resources.Load<Material>($"{MaterialsFolder}Pirates_UI_Label");
                    }

                    return _ribbonBack;
                }
            }


            /// <summary>
            /// The TextMeshPro outline materials are outside MaterialsFolder, so their full
            /// Resources paths are written out.
            /// </summary>
            public static Material TMProOutlineEpic {
                get {
                    if (_TMProOutlineEpic == null) {
                        _TMProOutlineEpic = Resources.Load<Material>($"Fonts & Materials/PN-Condensed-Semibold SDF - Outline Epic");
                    }

                    return _TMProOutlineEpic;
                }
            }

            public static Material TMProOutlineEpicThin {
                get {
                    if (_TMProOutlineEpicThin == null) {
                        _TMProOutlineEpicThin = Resources.Load<Material>("Fonts & Materials/PN-Condensed-Semibold SDF - Outline Epic Thin");
                    }

                    return _TMProOutlineEpicThin;
                }
            }
        }

        static GUISettings _settings;

        /// <summary>
        /// Currency properties map to fixed positions in the player_icons sheet. SpritePremium and
        /// SpriteVip both return position 4.
        /// </summary>
        public static Sprite SpriteGold {
            get { return _Currencies[3]; }
        }

        public static Sprite SpritePremium {
            get { return _Currencies[4]; }
        }

        public static Sprite SpriteVip {
            get { return _Currencies[4]; }
        }

        public static Sprite SpritePlayerExp {
            get { return _Currencies[5]; }
        }

        public static Sprite SpriteBattlePoints {
            get { return _Currencies[1]; }
        }

        public static Sprite SpriteAutoBattlePoints {
            get { return _Currencies[0]; }
        }

        public static Sprite SpriteClanPoints {
            get { return _Currencies[2]; }
        }

        public static Sprite SpriteClanRating {
            get { return _Currencies[6]; }
        }

        public static Sprite SpriteTechPoints {
            get { return _Currencies[8]; }
        }

        /// <summary>
        /// Button properties read the standard_buttons sheet by fixed position in the same way.
        /// </summary>
        public static Sprite ButtonLocked {
            get { return _ButtonSprites[3]; }
        }

        public static Sprite ButtonRecharge {
            get { return _ButtonSprites[4]; }
        }

        public static Sprite ButtonWarning {
            get { return _ButtonSprites[5]; }
        }

        public static Sprite ButtonInfo {
            get { return _ButtonSprites[2]; }
        }

        public static Sprite ButtonAction {
            get { return _ButtonSprites[0]; }
        }

        /// <summary>
        /// Adds the parts to BundlesSpritesPath one at a time with appendToPath. For example,
        /// ("icons", "gold") becomes appendToPath(appendToPath("Sprites", "icons"), "gold"). With
        /// no parts, the base path is returned unchanged.
        /// </summary>
        public static string spritePathBundles(params string[] pathParts) {
            var path = BundlesSpritesPath;
            foreach (var subPath in pathParts) {
                path = Platform.Storage.FileUtility.appendToPath(path, subPath);
            }

            return path;
        }
        
        public static string spritePathResources(params string[] pathParts) {
            var path = ResourcesSpritesPath;
            foreach (var subPath in pathParts) {
                path = Platform.Storage.FileUtility.appendToPath(path, subPath);
            }

            return path;
        }
        
        /// <summary>
        /// Loaded from Resources on first read and then cached. If the asset is missing, the field
        /// stays null and every read tries the load again.
        /// </summary>
        public static GUISettings settings {
            get {
                if (_settings == null) {
                    _settings = Resources.Load<GUISettings>("Settings/GUISettings");
                }
                return _settings;
            }
        }

        static TechTreeSettings _techTreeSettings;

        public static TechTreeSettings TechTreeSettings {
            get {
                if (_techTreeSettings == null) {
                    _techTreeSettings = Resources.Load<TechTreeSettings>("Settings/TechTreeSettings");
                }
                return _techTreeSettings;
            }
        }
        

        /// <summary>
        /// Divides the change by percentPerSecond, then clamps the result to the configured minimum
        /// and maximum. At 50 percent per second, a change of 25 gives 0.5 seconds before clamping.
        /// A positive change with a rate of zero divides to infinity and clamps to the maximum.
        /// </summary>
        public static float animationDuration(float changePercent) {
            var parameters = settings.animation.durationParameters;
            return Mathf.Clamp(changePercent / parameters.percentPerSecond, parameters.minimumChangeSeconds, parameters.maximumChangeSeconds);
        }

        /// <summary>
        /// Black at normalAlpha for every state except pressed, which is white at pressedAlpha.
        /// colorBlockContent uses the opposite pair, and its alphas default to 1.
        /// </summary>
        public static ColorBlock colorBlockBackground(float normalAlpha, float pressedAlpha) {
            return colorBlock(GUIUtils.alphaTo(Color.black, normalAlpha), GUIUtils.alphaTo(Color.white, pressedAlpha));
        }

        public static ColorBlock colorBlockContent(float normalAlpha = 1f, float pressedAlpha = 1f) {
            return colorBlock(GUIUtils.alphaTo(Color.white, normalAlpha), GUIUtils.alphaTo(Color.black, pressedAlpha));
        }

        /// <summary>
        /// Both parameters are full colors. The first becomes the normal, highlighted and disabled
        /// colors, so hovering or disabling shows no change. Only pressing switches to the second
        /// color, fading over 0.1 seconds at multiplier 1.
        /// </summary>
        static ColorBlock colorBlock(Color normalAlpha, Color pressedAlpha) {
            return new ColorBlock {
                    colorMultiplier = 1f,
                    fadeDuration = .1f,
                    disabledColor = normalAlpha,
                    highlightedColor = normalAlpha,
                    normalColor = normalAlpha,
                    pressedColor = pressedAlpha,
            };
        }

        /// <summary>
        /// Loads GUI/Sprites/avatars/&lt;avatarName&gt; from Resources. Resources.Load returns null
        /// when no sprite has that name.
        /// </summary>
        public static Sprite getAvatar(string avatarName) {
            return Resources.Load<Sprite>($"{ResourcesSpritesPath}/avatars/{avatarName}");
        }
    }
}
