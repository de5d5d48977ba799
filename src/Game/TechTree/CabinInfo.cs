/*
 * Unity view for one tech-tree cabin. It shows a buff's icon, localized name, level, percent bonus
 * and upgrade timer, and sets the animator's Opened flag when the buff is not locked and its
 * Updated flag while a timer runs. Clicking the cabin button moves the ship camera to the cabin
 * and then raises onCabinClick with the buff id stored by setCabinName. An outline object found by
 * name is reparented under the cabin and toggled by select, which also broadcasts
 * change_cabins_visible; the camera's onRestore event clears the selection. addAdditionalGO must
 * find an outline before select or removeSelect run, because select dereferences it.
 */
using Data.GameObjects;
using Game.Auxiliary;
using GameGUI.Windows.TechTree;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Data;
using GameGUI;
using static Game.SceneObjects;

namespace Game.TechTree
{
    public class CabinInfo : MonoBehaviour, ICabinInfo
    {
        private const string AnimatorInit = "IsInit";
        private const string AnimatorOpened = "Opened";
        private const string AnimatorUpdated = "Updated";
        [SerializeField]
        private Image buffImage;
        [SerializeField]
        private TextMeshProUGUI name;
        [SerializeField]
        private TextMeshProUGUI level;
        [SerializeField]
        private GameObject progressGo;
        [SerializeField]
        private Image progress;
        [SerializeField]
        private Image progressNext;
        [SerializeField]
        private TextMeshProUGUI progressNum;
        [SerializeField]
        private RectTransform titleBackRect;
        [SerializeField]
        private GameObject lockImg;
        [SerializeField]
        private Text updateTimer;
        [SerializeField]
        private CabinInfoButtonRedirect cabinButton;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Transform deckParent;
        [SerializeField]
        private CanvasGroup canvasGroup;

        public event System.Action<string> onCabinClick;

        private string _currentBuffId;

        private GameObject _outline;
        private GameObject _deck;
        private bool _openedState;
        private bool _updatedState;
        private TechTreeBuffWrapper _techTreeBuff;

        protected readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<ILocalization>();
        protected readonly LazyInjection<GameGUI.IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();

        /// <summary>
        /// The Opened and Updated flags stored by setBuffInfo are applied to the animator here,
        /// after the object is toggled inactive and then active and the animator is enabled. The
        /// init trigger fires last.
        /// </summary>
        private void Start()
        {
            cabinButton.onClick += cabinClicked;
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            animator.enabled = true;
            animator.SetBool(AnimatorOpened, _openedState);
            animator.SetBool(AnimatorUpdated, _updatedState);
            animator.SetTrigger(AnimatorInit);

            SceneObjectInstance<ShipCameraController>.instance.onRestore += removeSelect;
        }

        /// <summary>
        /// The camera instance may already be gone during teardown, so it is checked before
        /// unsubscribing.
        /// </summary>
        private void OnDestroy()
        {
            if (SceneObjectInstance<ShipCameraController>.instance != null)
            {
                SceneObjectInstance<ShipCameraController>.instance.onRestore -= removeSelect;
            }
        }

        public void setCabinName(string buffId)
        {
            _currentBuffId = buffId;
            // When no translation exists, localizedOrKey shows the key itself.
            name.text = _localization.instance.localizedOrKey(string.Format("player_tech_tree/cabin/{0}/name", buffId));
            if (titleBackRect != null && name != null)
            {
                GUIUtils.updateTitleSize(titleBackRect, name, 385);
            }
        }

        /// <summary>
        /// Both objects are found by name anywhere in the scene, and either may be missing. The
        /// outline is renamed "outline" and starts deselected. The deck moves under deckParent.
        /// </summary>
        public void addAdditionalGO(string outlineName, string deckName)
        {
            _outline = GameObject.Find(outlineName);
            if (_outline != null)
            {
                _outline.transform.SetParent(transform);
                _outline.name = "outline";
                select(false);
            }

            _deck = GameObject.Find(deckName);
            if (_deck != null)
            {
                _deck.transform.SetParent(deckParent);
            }
        }

        /// <summary>
        /// A locked buff shows the lock image and hides the title and progress. progress shows the
        /// current level over max, and progressNext is one level ahead: level 2 of 5 gives 0.4 and
        /// 0.6. setCurrentValues must find a levels entry for the current level.
        /// </summary>
        public void setBuffInfo(TechTreeBuffWrapper techTreeBuff, long updateTime)
        {
            _techTreeBuff = techTreeBuff;
            buffImage.sprite = BuffIconHelper.getSprite(techTreeBuff.buffId);
            lockImg.SetActive(techTreeBuff.playerBuffData.status == TechTreeBuffStatus.locked);
            titleBackRect.gameObject.SetActive(techTreeBuff.playerBuffData.status != TechTreeBuffStatus.locked);
            progressGo.SetActive(techTreeBuff.playerBuffData.status != TechTreeBuffStatus.locked);
            setCurrentValues();
            progress.fillAmount = (float)techTreeBuff.playerBuffData.current_lvl / (float)techTreeBuff.playerBuffData.max_level;
            progressNext.fillAmount = (float)(techTreeBuff.playerBuffData.current_lvl + 1) / (float)techTreeBuff.playerBuffData.max_level;
            // A positive updateTime is handed to the GUI timer service as its stop time, and the
            // label is formatted with formatTimeLong.
            if (updateTime > 0)
            {
                _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromStop(updateTimer, updateTime).apply(Common.TimeFormatter.formatTimeLong));
            }

            // Stored as well as applied, so that Start can apply them again if it runs after this
            // call.
            _openedState = techTreeBuff.playerBuffData.status != TechTreeBuffStatus.locked;
            _updatedState = updateTime > 0;
            animator.SetBool(AnimatorOpened, _openedState);
            animator.SetBool(AnimatorUpdated, _updatedState);
        }

        private void cabinClicked()
        {
            // The camera target is the button's world position with the x of FovMinMaxDefault.
            // onCabinClick fires only after the 0.5 second move completes.
            var ourPos = new Position4D(cabinButton.transform.position, SceneObjectInstance<ShipCameraController>.instance.FovMinMaxDefault.x);
            SceneObjectInstance<ShipCameraController>.instance.animateChangePosition(ourPos, 0.5f, () =>
            {
                if (onCabinClick != null)
                {
                    onCabinClick.Invoke(_currentBuffId);
                }
            }, Cameras.TargetScreenPosition.RightZoomed);
        }

        public void removeSelect()
        {
            select(false);
        }

        /// <summary>
        /// Selecting turns the outline white and shows it; deselecting turns it black and hides it.
        /// change_cabins_visible is broadcast with the opposite of isSelect.
        /// </summary>
        public void select(bool isSelect)
        {
            _outline.GetComponent<MeshRenderer>().material.SetColor(ShaderCachedProperties._Color, isSelect ? Color.white : Color.black);
            _outline.SetActive(isSelect);
            _eventDispatcher.instance.executeEvent("change_cabins_visible", !isSelect);
        }

        /// <summary>
        /// Previews the next level. levels must hold an entry at current_lvl + 1: with levels [0,
        /// 0.05, 0.1] and level 1, it shows 2/max and +10%.
        /// </summary>
        public void setNextValues()
        {
            level.text = $"{_techTreeBuff.playerBuffData.current_lvl + 1}/{_techTreeBuff.playerBuffData.max_level}";
            progressNum.text = $"+{_techTreeBuff.buffData.levels[_techTreeBuff.playerBuffData.current_lvl + 1] * 100}%";
        }

        /// <summary>
        /// levels is indexed directly by current_lvl, so entry 0 belongs to level 0: level 1 with
        /// levels [0, 0.05] shows 1/max and +5%.
        /// </summary>
        public void setCurrentValues()
        {
            level.text = $"{_techTreeBuff.playerBuffData.current_lvl}/{_techTreeBuff.playerBuffData.max_level}";
            progressNum.text = $"+{_techTreeBuff.buffData.levels[_techTreeBuff.playerBuffData.current_lvl] * 100}%";
        }

        /// <summary>
        /// Only alpha changes; the GameObject stays active.
        /// </summary>
        public void changeCabinVisible(bool isShow)
        {
            canvasGroup.alpha = isShow ? 1 : 0;
        }

    }
}
