/*
 * A clickable UI widget that shows one gear item: its icon, Roman-numeral tier, optional name,
 * craft count and a status marker. The owner calls update with a GearWrapper to refill it. update
 * stores a closure that recolours the marker, and OnDisable runs that closure again. Animation
 * support is opt-in: initAnimation spawns two particle effects and a horizontal GearStats panel
 * above the item, then enables the Animator, after which play and stopPulse drive it through
 * parameters named after the Animation enum. Clicks are forwarded through the public onClick
 * delegate.
 */
using System;
using Core;
using Data.GameObjects;
using Game;
using Game.Gear;
using GameGUI.Windows.HeroInfo;
using Platform;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace GameGUI.Windows.Gear
{
    public class GearItem : MonoBehaviour
    {
        /// <summary>
        /// Marker tint for items that can be crafted now; EquipColor is used for obtained items
        /// (see updateColor).
        /// </summary>
        public static Color CraftColor = GUIUtils.hexToColor("ffde00");
        public static Color EquipColor = GUIUtils.hexToColor("48f700");
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Image _itemImage;
        [SerializeField] private Image _itemImageOverlay;
        [SerializeField] private Image _craftableImage;
        [SerializeField] private Text _itemNameText;
        [SerializeField] private Text _itemTierText;
        [SerializeField] private Text _craftCountText;
        [SerializeField] private Sprite _backgroundNormal;
        [SerializeField] private Sprite _backgroundSelected;
        /// <summary>
        /// Created only by initAnimation; until then update skips the stats refresh.
        /// </summary>
        private GearStats _gearStats;
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        private GameObject __id;

        private GameObject _id
        {
            get
            {
                if (__id == null)
                {
                    __id = new GameObject();
                    __id.transform.SetParent(transform);
                    __id.SetActive(false);
                }
                return __id;
            }
        }

        /// <summary>
        /// Copied from the wrapper in update; GearTreeSubWindow.showCrafted finds items by matching
        /// this value.
        /// </summary>
        public string inventoryId { get; private set; }
        public Action onClick;

        /// <summary>
        /// Recolours the marker using the arguments of the most recent update call; null until
        /// update has run.
        /// </summary>
        private Action updateStatus;

        public Button button
        {
            get { return GetComponent<Button>(); }
        }

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }


        void Awake()
        {
            _craftCountText.gameObject.SetActive(false);
        }


        void OnDisable()
        {
            if (updateStatus != null)
            {
                updateStatus();
            }
        }


        void Start()
        {
            // The lambda reads onClick on each click, so a delegate assigned later (as
            // GearTreeSubWindow does) takes effect without adding another listener.
            button.onClick.AddListener(() =>
            {
                if (onClick != null)
                {
                    onClick();
                }
            });
        }


        public static GearItem prefab()
        {
            return Resources.Load<GearItem>("GUI/Widgets/GearItem");
        }


        public void update(GearWrapper wrapper, bool inGearWindow = true)
        {
            inventoryId = wrapper.inventoryId;
            // Full-colour sprite for equipped items, and for obtained items only inside the gear
            // window; everything else uses the "_dis" sprite from Items/Disabled. For example, an
            // Obtained item shown with inGearWindow false gets the disabled sprite.
            var sprite = wrapper.status == GearStatus.Equipped ||
                         (inGearWindow && wrapper.status == GearStatus.Obtained)
                ? GUIUtils.getBundledSprite(_resourceManager.instance, "Items", wrapper.id)
                : GUIUtils.getBundledSprite(_resourceManager.instance, "Items/Disabled", wrapper.id + "_dis");
            _itemImage.sprite = _itemImageOverlay.sprite = sprite;
            _itemTierText.text = GUIUtils.ToRoman(wrapper.tier);
            updateStatus = () => { updateColor(wrapper.status, inGearWindow); };
            updateStatus();
            if (_gearStats != null)
            {
                _gearStats.update(wrapper.templateTier.attributes, wrapper.heroCritChance);
            }
            // Turning the object off and on runs OnDisable, which reapplies the colour, and resets
            // the Animator to its default state.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public void showCount(int count, int required)
        {
            _craftCountText.text = String.Format("{0}/{1}", count, required);
            _craftCountText.gameObject.SetActive(true);
        }


        public void showNormal()
        {
            _backgroundImage.sprite = _backgroundNormal;
        }


        public void showSelected()
        {
            _backgroundImage.sprite = _backgroundSelected;
        }


        public void setName(string name)
        {
            if (_itemNameText != null)
            {
                _itemNameText.text = name;
            }
        }


        public void initAnimation()
        {
            // The Animator is only enabled at the end of this method, so an enabled Animator means
            // the effects and stats panel already exist and must not be duplicated.
            if (animator.enabled)
            {
                return;
            }

            Action<string> duplicateParticleSystem = (name) =>
            {
                var prefab = Resources.Load<ParticleSystem>("Effects/GUI/" + name);
                var system = GUIUtils.dupe(prefab);
                GUIUtils.defaults(system.transform, _itemImage.transform, name);
                system.transform.localRotation = prefab.transform.localRotation;
            };

            duplicateParticleSystem("GearItem_Explosion");
            duplicateParticleSystem("GearItem_Stars");

            // The stats panel uses a bottom-centre pivot anchored to the item's top centre, so it
            // sits directly above the item. Its raycasts are turned off so it does not take clicks
            // meant for the item.
            _gearStats = GUIUtils.defaults(GUIUtils.dupe(GearStats.prefab()), transform) as GearStats;
            _gearStats.asHorizontal();
            _gearStats.gameObject.getOrAddComponent<CanvasGroup>().blocksRaycasts = false;
            var rect = _gearStats.GetComponent<RectTransform>();
            rect.pivot = new Vector2(0.5f, 0f);
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 1f);
            rect.anchoredPosition = new Vector2(0, 0);

            animator.enabled = true;
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }


        public void play(Animation animation)
        {
            // Added, Appeared and Crafted are one-shot triggers. Pulse and Flying are bools that
            // stay true once set, and stopPulse clears Pulse.
            if (animation == Animation.Added || animation == Animation.Appeared || animation == Animation.Crafted)
            {
                animator.SetTrigger(animation.ToString());
            }
            else
            {
                animator.SetBool(animation.ToString(), true);
            }
        }


        public void stopPulse()
        {
            // Items that never ran initAnimation have a disabled Animator, so they are left alone.
            if (!animator.enabled)
            {
                return;
            }
            animator.SetBool(Animation.Pulse.ToString(), false);
        }


        private void updateColor(GearStatus status, bool inGearWindow)
        {
            if (inGearWindow)
            {
                _craftableImage.gameObject.SetActive(false);
            }
            else
            {
                // Outside the gear window the marker shows only for CraftableNow (CraftColor) or
                // Obtained (EquipColor); inside it the marker is always hidden.
                _craftableImage.gameObject.SetActive(status == GearStatus.CraftableNow ||
                                                     status == GearStatus.Obtained);
                _craftableImage.color = status == GearStatus.CraftableNow ? CraftColor : EquipColor;
            }
        }

        /// <summary>
        /// Names must match the Animator parameter names, because play and stopPulse pass
        /// ToString() of these values.
        /// </summary>
        public enum Animation
        {
            Added,
            Pulse,
            Flying,
            Appeared,
            Crafted
        }
    }
}
