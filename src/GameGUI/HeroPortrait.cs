/*
 * Image widget that draws a hero's portrait with its overlays: level text, enhancement stars, gear
 * tier, weight, rarity ribbon and squad label. The initFrom extension methods drive the setters
 * and record the shown hero in hero. setRarity builds per-portrait copies of the portrait material
 * (epic or normal) and of the ribbon material. colorize writes blend color and saturation into the
 * portrait copy, so it needs setRarity to have run first. A hero left in heroTo is applied by
 * changeHeroToSaved when the portrait is enabled, and the private finish handlers forward to the
 * public Action fields.
 */
using System;
using Common;
using Data;
using Data.GameObjects;
using Game;
using GameGUI.Widgets;
using GameGUI.Windows.Gear;
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class HeroPortrait : ImageWidget
    {
        /// <summary>
        /// Start of the GameObject name built by setName in the initializing extension, followed by
        /// the hero name and state suffixes.
        /// </summary>
        public const string NamePrefix = "HeroPortrait_";
        /// <summary>
        /// Assigned as HeroName by the unknown hero classes, so initFrom also uses it as the
        /// portrait's imageName.
        /// </summary>
        public const string UnknownHero = "Unknown";
        public const string UnknownPack = "UnknownPack";

        /// <summary>
        /// Shader property ids shared by all portraits and resolved in Awake; zero means they are
        /// not yet resolved.
        /// </summary>
        private static int ColorProperty;
        private static int ColorAmountProperty;
        private static int SaturationProperty;

        /// <summary>
        /// Invoked after changeHeroToSaved has re-initialised the portrait with the pending hero.
        /// </summary>
        public Action onHeroChanged;

        public Action onStarAnimationFinished;
        public Action onArrowAnimationFinished;

        /// <summary>
        /// Invoked by staminaFinished, either directly or through checkRunUpdateStamina after a
        /// hero swap changed stamina.
        /// </summary>
        public Action onStaminaAnimationFinished;
        public Animator animator;
        /// <summary>
        /// One image per enhancement star; setEnhancement shows the first enhanceLevel of them.
        /// </summary>
        [SerializeField] private Image[] _enhancementImages;
        /// <summary>
        /// Indexed by the GOHeroRarity value cast to int.
        /// </summary>
        [SerializeField] private Sprite[] _enhanceSprites;
        /// <summary>
        /// Index 1 is used for equipped gear and index 0 for any other status except None.
        /// </summary>
        [SerializeField] private Sprite[] _gearSprites;
        [SerializeField] private Image _gearImage;

        [SerializeField] private RectTransform _infoPanel;
        [SerializeField] private PortraitInfo _gear;
        [SerializeField] private PortraitInfo _weight;
        [SerializeField] private PortraitInfo _rarity;
        [SerializeField] private Image _ribbonBack;
        [SerializeField] private Text _levelText;
        [SerializeField] private Text _squadName;

        /// <summary>
        /// Per-portrait material copies filled by GUIUtils.materialSingleCopy; the clear methods
        /// destroy them and reset the field to null, so the next setRarity builds new ones.
        /// </summary>
        private Material _ribbonMaterial;
        private Material _portraitMaterial;
        /// <summary>
        /// Optional bars; when null, initFrom skips them and addUpgradeReplace fills the whole
        /// parent instead of lifting the overlay.
        /// </summary>
        [NonSerialized] public HeroPortraitExperience experience;
        [NonSerialized] public HeroPortraitStamina stamina;

        //for animating upgrade/replace
        [NonSerialized] public GameObject upgradeReplace;

        //for animating group added
        [NonSerialized] public GameObject addedCount;
        [NonSerialized] public TMPro.TextMeshProUGUI addedCountText;

        //used by supply to disable epic rarity and show the square material instead
        [NonSerialized] public bool disableEpic;

        /// <summary>
        /// Keys into GUIConstant.HeroPortraitScale, read by resizeInfoPanel.
        /// </summary>
        public enum HeroPortraitSize
        {
            Small,
            MediumSmall,
            Medium,
            MediumNormal,
            Normal
        }

        /// <summary>
        /// hero is the PlayerHero, GOHero or GOHeroTemplate last shown by initFrom; heroTo is the
        /// hero to switch to, which changeHeroToSaved applies and then clears.
        /// </summary>
        [NonSerialized] public object hero;
        [NonSerialized] public object heroTo;

        private RectTransform _infoPanelRect;

        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

        #region START

        /// <summary>
        /// Also used by setMaterial to build the bundle path of the epic highlight mask.
        /// </summary>
        protected override string spritesFolder
        {
            get { return "HeroesPortraits"; }
        }

        protected override string imageGOName
        {
            get { return "HeroPortrait"; }
        }

        /// <summary>
        /// Enables or disables the Button component; initFrom(GOHero) turns it off for unknown
        /// heroes.
        /// </summary>
        public bool interactable
        {
            get { return GetComponent<Button>().enabled; }
            set { GetComponent<Button>().enabled = value; }
        }

        protected override void Awake()
        {
            base.Awake();

            var buttonExtended = GetComponent<ButtonExtended>();
            buttonExtended.addTargetGraphic(_rarity.ImageInfo);
            buttonExtended.addTargetGraphic(_weight.ImageInfo);
            buttonExtended.addTargetGraphic(_rarity.TextMeshProInfo);
            buttonExtended.addTargetGraphic(_weight.TextInfo);
            buttonExtended.addTargetGraphic(_ribbonBack);
            buttonExtended.addTargetGraphic(_levelText);
            for (int i = 0; i < _enhancementImages.Length; ++i)
                buttonExtended.addTargetGraphic(_enhancementImages[i]);

            // The ids are static, so only the first portrait to wake resolves them, and later ones
            // see a nonzero ColorProperty and skip this.
            if (ColorProperty == 0)
            {
                ColorProperty = Shader.PropertyToID("_BlendColor");
                ColorAmountProperty = Shader.PropertyToID("_StaminaAmount");
                SaturationProperty = Shader.PropertyToID("_Saturation");
            }

            // The gear panel starts hidden until showGear or toggleGear turns it on.
            _gear.ParentPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys the ribbon copy, with asset destruction allowed, and clears the field so the
        /// next setRarity makes a fresh copy.
        /// </summary>
        public void clearRibbonMaterial()
        {
            if (_ribbonMaterial != null)
            {
                DestroyImmediate(_ribbonMaterial, true);
                _ribbonMaterial = null;
            }
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// Resets scale, rotation, alpha and the upgrade glow children, so a portrait that is
        /// disabled mid-animation starts from its rest state when reused.
        /// </summary>
        private void OnDisable()
        {
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.Euler(Vector3.zero);

            //clear the upgrade animation glows just in case
            GetComponent<CanvasGroup>().alpha = 1f;
            if (upgradeReplace != null)
            {
                // Each of the three named children must exist under upgradeReplace, since the
                // lookup result is dereferenced directly.
                SceneUtils.findChildRecursive(upgradeReplace.transform, "GlowOverlay", false).gameObject.SetActive(false);
                SceneUtils.findChildRecursive(upgradeReplace.transform, "EnhanceStar", false).gameObject.SetActive(false);
                SceneUtils.findChildRecursive(upgradeReplace.transform, "UpgradeArrow", false).gameObject.SetActive(false);
            }
        }

        #endregion

        #region UTILS

        private void OnEnable()
        {
            //the hero to switch to may be set while portrait is not active
            //then when portrait gets reused the info refreshes
            changeHeroToSaved();
        }

        #endregion

        #region SETTERS

        /// <summary>
        /// For a non-white color the intensity is clamped to 0..0.85 and then inverted, so 1
        /// becomes 0.15 and 0 becomes 1; for white it is only clamped to 0..1. The same value is
        /// written as both stamina amount and saturation on the portrait material copy, which
        /// setRarity must have created.
        /// </summary>
        public void colorize(Color color, float intensity)
        {
            if (color != Color.white)
            {
                intensity = Mathf.Clamp(intensity, 0f, 0.85f);
                intensity = 1f - intensity;
            }
            else
            {
                intensity = Mathf.Clamp(intensity, 0f, 1f);
            }

            _portraitMaterial.SetColor(ColorProperty, color);
            _portraitMaterial.SetFloat(ColorAmountProperty, intensity);
            _portraitMaterial.SetFloat(SaturationProperty, intensity);
        }

        /// <summary>
        /// Darkening goes through the button's normal and highlighted tint, 0.5 grey, and not
        /// through the material; white removes the tint.
        /// </summary>
        public void setDarkened(bool darkened)
        {
            Color color = (darkened ? new Color(.5f, .5f, .5f) : Color.white);
            ButtonExtended button = GetComponent<ButtonExtended>();
            var colorBlock = button.colors;
            colorBlock.normalColor = colorBlock.highlightedColor = color;
            button.colors = colorBlock;
        }

        /// <summary>
        /// Level 0 hides the text; any other value resets its CanvasGroup alpha to 1 before showing
        /// it, so the text object needs a CanvasGroup.
        /// </summary>
        public void setLevel(int level)
        {
            if (level == 0)
            {
                _levelText.gameObject.SetActive(false);
            }
            else
            {
                _levelText.GetComponent<CanvasGroup>().alpha = 1;
                _levelText.text = level.ToString();
                _levelText.gameObject.SetActive(true);
            }
        }

        public void showGear(int level, GearStatus status)
        {
            _gear.TextInfo.text = GUIUtils.ToRoman(level + 1);
            _gear.ParentPanel.SetActive(true);

            if (status == GearStatus.None)
            {
                _gearImage.gameObject.SetActive(false);
            }
            else
            {
                // Equipped uses the second sprite and other statuses the first; only CraftableNow
                // gets the craft color, the rest the equip color.
                _gearImage.sprite = status == GearStatus.Equipped ? _gearSprites[1] : _gearSprites[0];
                _gearImage.color = status == GearStatus.CraftableNow ? GearItem.CraftColor : GearItem.EquipColor;
                _gearImage.gameObject.SetActive(true);
            }
        }

        public void toggleGear(bool active)
        {
            _gear.ParentPanel.SetActive(active);
        }

        /// <summary>
        /// Hides the level text and every enhancement star through their parents, using the parent
        /// of the first star image.
        /// </summary>
        public void toggleAllStats(bool active)
        {
            _gear.ParentPanel.SetActive(active);
            _weight.ParentPanel.SetActive(active);
            _rarity.ParentPanel.SetActive(active);
            _levelText.transform.parent.gameObject.SetActive(active);
            _enhancementImages[0].transform.parent.gameObject.SetActive(active);
        }

        /// <summary>
        /// Shows images whose index is below enhanceLevel, so level 2 of five shows indices 0 and
        /// 1. Sprites change only when the level is above zero, and then every image, shown or not,
        /// gets the rarity's sprite.
        /// </summary>
        public void setEnhancement(int enhanceLevel, GOHeroRarity rarity)
        {
            for (int i = 0; i < _enhancementImages.Length; ++i)
            {
                _enhancementImages[i].gameObject.SetActive(i < enhanceLevel);
                if (enhanceLevel > 0)
                    _enhancementImages[i].sprite = _enhanceSprites[(int) rarity];
            }
        }

        /// <summary>
        /// Sets the portrait material first, then creates the ribbon copy from the shared
        /// ribbonBack material on first use and tints it with the rarity colors. The rarity label
        /// is localised or falls back to its key, and both info backgrounds get the rarity back
        /// color at alpha 0.6.
        /// </summary>
        public void setRarity(GOHeroRarity rarity)
        {
            setMaterial(rarity);

            //rarity
            RarityColors color = GUIConstant.settings.rarityColors(rarity);
            if (_ribbonMaterial == null)
            {
                _ribbonBack.material = GUIConstant.Materials.ribbonBack;
                GUIUtils.materialSingleCopy(_ribbonBack, ref _ribbonMaterial);
            }

            _ribbonMaterial.SetColor(ShaderCachedProperties._ShieldColor, color.experienceBarFillColor);
            _ribbonMaterial.SetColor(ShaderCachedProperties._EncounterColor, color.levelBorder);
            ILocalization loc = TheGame.ioc.getClass<ILocalization>();
            _rarity.TextMeshProInfo.text = loc.localizedOrKey(LocPath.Hero.Rarity(rarity.ToString()));
            Color color2 = GUIUtils.alphaTo(color.rarityBackColor, 0.6f);
            _weight.ImageInfo.color = _rarity.ImageInfo.color = color2;
        }

        public void setWeight(double heroWeight)
        {
            _weight.TextInfo.text = Utils.roundDouble(heroWeight).ToString();
        }

        /// <summary>
        /// Scales the panel vertically and each info child horizontally by the same factor; a
        /// factor of 0.8 gives the panel 80% height and each child 80% width.
        /// </summary>
        public void resizeInfoPanel(HeroPortraitSize portraitSize)
        {
            float scale = GUIConstant.HeroPortraitScale[portraitSize];
            _infoPanel.localScale = new Vector3(1, scale, 1);
            _gear.RectTransformInfo.localScale = new Vector3(scale, 1, 1);
            _weight.RectTransformInfo.localScale = new Vector3(scale, 1, 1);
            _rarity.RectTransformInfo.localScale = new Vector3(scale, 1, 1);
        }

        #endregion

        #region UTILS 2

        /// <summary>
        /// Destroys the portrait copy and leaves the image on its default material; a later
        /// setRarity builds a new copy because the field is null.
        /// </summary>
        public void removeMaterial()
        {
            clearPortraitMaterial();
            image.material = null;
        }

        /// <summary>
        /// The localised crew-stage string is used as a format string with squadNum as its only
        /// argument.
        /// </summary>
        public void showSquad(int squadNum)
        {
            _squadName.gameObject.SetActive(true);
            _squadName.text = string.Format(
                TheGame.ioc.getClass<ILocalization>().localizedOrKey("dialog/prepare/boss/crew_stage"),
                squadNum);
        }

        protected void clearPortraitMaterial()
        {
            if (_portraitMaterial != null)
            {
                DestroyImmediate(_portraitMaterial, true);
                _portraitMaterial = null;
            }
        }

        /// <summary>
        /// Epic applies only to epic rarity while disableEpic is off. The enabled state of
        /// MaterialRandomizer records which material was last chosen, so a new copy is made when
        /// none exists or when that state differs from the wanted one.
        /// </summary>
        private void setMaterial(GOHeroRarity rarity)
        {
            bool isEpic = rarity == GOHeroRarity.epic && !disableEpic;
            MaterialRandomizer rand = image.GetComponent<MaterialRandomizer>();
            bool isRand = rand.enabled;

            //sets up the material
            if (_portraitMaterial == null || isRand != isEpic)
            {
                image.material = isEpic ? GUIConstant.Materials.portraitEpic : GUIConstant.Materials.portrait;

                _portraitMaterial = null;
                GUIUtils.materialSingleCopy(image, ref _portraitMaterial);
            }

            //set pulsing highlight
            if (isEpic)
            {
                // The epic mask is the sprite name plus "_highlight", so sprite Hero1 needs
                // Hero1_highlight; it is loaded from the bundle only when the current mask's name
                // differs.
                var tex = _portraitMaterial.HasProperty(ShaderCachedProperties._MaskTex)
                    ? _portraitMaterial.GetTexture(ShaderCachedProperties._MaskTex)
                    : null;
                string current = tex == null ? null : tex.name;
                string wanted = image.sprite.name + "_highlight";

                if (current != wanted)
                {
                    var path = GUIConstant.spritePathBundles(spritesFolder, wanted);
                    var mask = _resourceManager.instance.getResource<Texture>(path);
                    _portraitMaterial.SetTexture(ShaderCachedProperties._MaskTex, mask);
                }
            }

            // Keeps the randomizer state in step with the chosen material, which the next call
            // compares against.
            image.GetComponent<MaterialRandomizer>().enabled = isEpic;
        }

        #endregion

        #region CALLBACKS 2

        /// <summary>
        /// heroTo is cleared before initFromCast runs, so a hero set again during initialisation or
        /// in onHeroChanged stays pending for the next enable. When both the old and the new hero
        /// are PlayerHeroes, the old one is not recovering and their stamina differs, the flag for
        /// checkRunUpdateStamina is raised.
        /// </summary>
        private void changeHeroToSaved()
        {
            if (heroTo == null)
            {
                return;
            }

            var next = heroTo;
            //remove this one
            heroTo = null;

            var prevPlayerHero = hero as PlayerHero;
            var nextPlayerHero = next as PlayerHero;
            if (prevPlayerHero != null && nextPlayerHero != null
                                       && prevPlayerHero.status != GOHeroStatus.recovery
                                       && prevPlayerHero.stamina != nextPlayerHero.stamina)
            {
                _runUpdateStamina = true;
            }

            this.initFromCast(next, HeroPortraitSize.Normal);

            if (onHeroChanged != null)
            {
                onHeroChanged();
            }
        }

        /// <summary>
        /// These handlers only forward to the matching Action when one is set.
        /// </summary>
        private void starFinished()
        {
            if (onStarAnimationFinished != null)
            {
                onStarAnimationFinished();
            }
        }

        private void arrowFinished()
        {
            if (onArrowAnimationFinished != null)
            {
                onArrowAnimationFinished();
            }
        }

        /// <summary>
        /// Raised by changeHeroToSaved when a hero swap changes stamina, and consumed by
        /// checkRunUpdateStamina.
        /// </summary>
        private bool _runUpdateStamina = false;

        /// <summary>
        /// Resets the flag before firing, so each raise yields at most one staminaFinished.
        /// </summary>
        public void checkRunUpdateStamina()
        {
            if (_runUpdateStamina)
            {
                _runUpdateStamina = false;
                staminaFinished();
            }
        }

        public void staminaFinished()
        {
            if (onStaminaAnimationFinished != null)
            {
                onStaminaAnimationFinished();
            }
        }

        #endregion
    }

    /// <summary>
    /// Inspector-assigned parts of one info panel; not every field is used by every panel, as
    /// rarity uses TextMeshProInfo while weight and gear use TextInfo.
    /// </summary>
    [Serializable]
    public class PortraitInfo
    {
        public Text TextInfo;
        public TMPro.TextMeshProUGUI TextMeshProInfo;
        public RectTransform RectTransformInfo;
        public Image ImageInfo;
        public GameObject ParentPanel;
    }
}
