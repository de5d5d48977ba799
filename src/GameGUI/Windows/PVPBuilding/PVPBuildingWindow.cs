/*
 * Presents a single PvP building: its title, owner, capture progress, rewards, defending troops,
 * top players and attack statistics, all filled in by the PvPBuildingPresenter through the
 * IPvPBuildingView setters. The fight and claim buttons forward clicks to the presenter, while the
 * locked and closed buttons only show tooltips. Two sub-windows share toggleSubWindow: the
 * statistics panel and a taunt message panel loaded on first use. That method records that an
 * extra window is open, so uiMode drops the top currency bar, and then broadcasts
 * interface_uimodechanged. The message button is gated by a Disabler with two watches: one set
 * from owner status and one from sub-window visibility. Destroying the window shuts the presenter
 * down.
 */
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Game.MapObjects.Labels;
using Common;
using Other;
using StringInject;
using UnityEngine.Events;
using static Game.SceneObjects;
using Data;
using Facebook.Data;
using Game.Auxiliary;
using Platform;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Game.Quest;
using GameGUI.Animations;
using GameGUI.ListView;
using GameGUI.TauntMessage;
using GameGUI.Other;
using GameGUI.Widgets;
using TMPro;
using Debug = UnityEngine.Debug;

namespace GameGUI.Windows.PVPBuilding {
    public class PVPBuildingWindow : GameplayWindow, IPvPBuildingView {
        /// <summary>
        /// Watch indices on the message button's Disabler. OwnerWatch follows the isOwner value
        /// given to setOwnerProfile. WindowWatch is on only while no sub-window is open.
        /// </summary>
        private const int OwnerWatch = 0;
        private const int WindowWatch = 1;
        /// <summary>
        /// Delay passed to the scheduler before the message button becomes interactable again after
        /// a taunt is selected.
        /// </summary>
        private const int MessageSubWindowTimeout = 10000;
        private const int MinimumBuildingNameVisibleLength = 5;
        /// <summary>
        /// Size passed to every ProfileView this window loads, both the owner widget and each
        /// top-list entry.
        /// </summary>
        private const float TopProfileSize = 100f;
        private const string LogTag = "PVPBuildingWindow";

        [SerializeField]
        private TextMeshProUGUI _buildingName;

        [SerializeField]
        private GameObject _missionLocked;

        [SerializeField]
        private GameObject _ownerProfileTitle;

        [SerializeField]
        private TextMeshProUGUI _ownerSelfText;

        [SerializeField]
        private ItemsListView _troopsList;

        [SerializeField]
        private GameObject _progressContainer;

        [SerializeField]
        private Text _progressBarText;

        [SerializeField]
        private Slider _progressSlider;

        [SerializeField]
        private Image _progressInner;

        [SerializeField]
        private GameObject _rewardsText;

        [SerializeField]
        private RewardPanel _rewardPanel;

        [SerializeField]
        private Button _buttonFight;

        [SerializeField]
        private Button _buttonClaim;

        [SerializeField]
        private Button _buttonLocked;

        [SerializeField]
        private Button _buttonClosed;

        [SerializeField]
        private Button _hideStatisticsButton;

        [SerializeField]
        private Button _messageSubWindowButton;

        [SerializeField]
        private Button _showStatisticsButton;

        [SerializeField]
        private GameObject _inProgressText;

        [SerializeField]
        private GameObject _infoSubWindow;

        [SerializeField]
        private Transform _tops;

        [SerializeField]
        private Text _statisticsItem;

        private ProfileView _ownerProfile;

        private TauntMessageSubWindow _messageSubWindow;

        private Disabler __m;

        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();

        private readonly LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();

        private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();

        private HeroPortraitInfoMenu _heroInfoMenu;

        private TauntMessenger __messenger;

        public PvPBuildingPresenter presenter {
            get;
            set;
        }

        private string _buildingId;

        /// <summary>
        /// Background_Labels is always set. Top_Currency is added only while no sub-window is open,
        /// so opening statistics or taunts hides the currency bar.
        /// </summary>
        public override UIMode uiMode {
            get {
                UIMode lastUIMode = UIMode.Background_Labels;
                if(!_additionalWindowShowed) {
                    lastUIMode |= UIMode.Top_Currency;
                }
                return lastUIMode;
            }
        }

        private string _messageId;

        private bool _additionalWindowShowed;

        public bool infoSubWindowVisible {
            get {
                return _infoSubWindow.activeSelf;
            }
        }

        private readonly LazyInjection<Core.IEventDispatcher> _eventDispatcher = new LazyInjection<Core.IEventDispatcher>();

        /// <summary>
        /// Created on first access and bound to the message button with both watch indices. The
        /// toggle calls from setOwnerProfile and toggleSubWindow therefore act on the same
        /// instance.
        /// </summary>
        private Disabler _messageButtonDisabler {
            get {
                if(__m == null) {
                    __m = Disabler.init(_messageSubWindowButton, OwnerWatch, WindowWatch);
                }
                return __m;
            }
        }

        public LockableContainer locker {
            get;
            private set;
        }

        private TauntMessenger _messenger {
            get {
                if(__messenger == null) {
                    PvPBuilding building = SceneUtils.objectByName<PvPBuilding>(buildingObjectId);
                    if(building != null) {
                        __messenger = building.GetComponentInChildren<TauntMessenger>();
                    }
                }
                return __messenger;
            }
        }

        public int progressMax {
            set {
                _progressSlider.maxValue = value;
            }
        }

        public int progressValue {
            set {
                _progressSlider.value = value;
            }
        }

        public string progressBarText {
            set {
                _progressBarText.text = value;
            }
        }

        public string buildingObjectId {
            get;
            set;
        }

        public string buildingId {
            set {
                _buildingId = value;
            }
        }

        public bool ownerProfileVisible {
            set {
                if(_ownerProfile != null) {
                    _ownerProfile.gameObject.SetActive(value);
                }
                _ownerProfileTitle.gameObject.SetActive(value);
            }
        }

        public bool claimButtonVisibility {
            get {
                return _buttonClaim.gameObject.activeSelf;
            }
            set {
                _buttonClaim.gameObject.SetActive(value);
            }
        }

        public bool attackButtonVisibility {
            get {
                return _buttonFight.gameObject.activeSelf;
            }
            set {
                _buttonFight.gameObject.SetActive(value);
            }
        }

        public bool closedButtonVisibility {
            get {
                return _buttonClosed.gameObject.activeSelf;
            }
            set {
                _buttonClosed.gameObject.SetActive(value);
            }
        }

        public bool lockedButtonVisibility {
            get {
                return _buttonLocked.gameObject.activeSelf;
            }
            set {
                _buttonLocked.gameObject.SetActive(value);
            }
        }

        public bool progressVisibility {
            get {
                return _progressSlider.gameObject.activeSelf;
            }
            set {
                _progressSlider.gameObject.SetActive(value);
                _progressContainer.gameObject.SetActive(value);
            }
        }

        public bool progressTextVisibility {
            get {
                return _inProgressText.activeSelf;
            }
            set {
                _inProgressText.SetActive(value);
            }
        }

        /// <summary>
        /// Hiding always applies, but showing is ignored while a sub-window is open.
        /// toggleSubWindow shows the button again when the sub-window closes.
        /// </summary>
        public bool showStatButtonVisibility {
            set {
                if(!value || !_additionalWindowShowed) {
                    _showStatisticsButton.gameObject.SetActive(value);
                }
            }
        }

        public Vector3 claimButtonPosition {
            get {
                return _buttonClaim.transform.position;
            }
        }

        /// <summary>
        /// Owner state is kept as the visibility of the self text rather than in a field. The hero
        /// info menu reads it through a lambda each time it asks.
        /// </summary>
        private bool ownerSelf {
            get {
                return _ownerSelfText.gameObject.activeSelf;
            }
            set {
                _ownerSelfText.gameObject.SetActive(value);
            }
        }

        public void onError(string error) {
            Debug.LogError(error);
        }

        protected override void Awake() {
            base.Awake();
            // Read once here and captured by the onSetData handler, so portrait interactivity
            // follows the tutorial flag as it was when the window woke.
            bool tutorialFinished = TheGame.ioc.getClass<IPlayerState>(false).state.getGlobalFlag(GlobalFlags.tutorial_finished);
            _buttonFight.onClick.AddListener(delegate() {
                presenter.onAttackHandler();
            });
            _buttonClaim.onClick.AddListener(delegate() {
                presenter.onClaimRewardHandler();
            });
            _troopsList.viewModel = new ItemsListViewEventModel<GOHero>();
            _troopsList.onSetData += delegate(object data, GameObject go) {
                HeroPortrait heroPortrait = go.GetComponent<HeroPortrait>();
                heroPortrait.initFromCast(data);
                if(tutorialFinished) {
                    // One info menu is loaded for the first portrait and appended to every later
                    // one. ownerSelf is passed as a lambda, so it is evaluated when the menu uses
                    // it, not now.
                    _heroInfoMenu = _heroInfoMenu ?? HeroPortraitInfoMenu.load(heroPortrait, () => ownerSelf);
                    HeroPortraitInfoMenu.append(heroPortrait, _heroInfoMenu);
                } else {
                    heroPortrait.interactable = false;
                }
            };
            // Animates a slot whose hero changed. A different hero name plays the replace
            // animation. For the same hero, a positive compareIsBetter plays the upgrade
            // animation, a negative one plays replace, and zero plays nothing.
            _troopsList.onResetData += delegate(object was, object now, GameObject go) {
                GOHero heroWas = (GOHero)was;
                GOHero heroNow = (GOHero)now;
                HeroPortrait portrait = go.GetComponent<HeroPortrait>();
                if(heroWas.HeroName != heroNow.HeroName) {
                    portrait.animateReplaced(heroWas, heroNow);
                } else {
                    int compare = heroNow.compareIsBetter(heroWas);
                    if(compare > 0) {
                        portrait.animateUpgraded(heroWas, heroNow);
                    } else if(compare < 0) {
                        portrait.animateReplaced(heroWas, heroNow);
                    }
                }
            };
            _buttonLocked.onClick.AddListener(delegate() {
                Tooltip.show("pvp_building_busy", _buttonLocked);
            });
            _buttonClosed.onClick.AddListener(delegate() {
                Tooltip.show("pvp_building_closed", _buttonClosed);
            });
            _messageSubWindowButton.onClick.AddListener(delegate() {
                // The taunt panel is loaded on the first click only, so initBuilding receives the
                // building and message ids current at that click.
                if(_messageSubWindow == null) {
                    _messageSubWindow = guiLoader.instance.loadPanel<TauntMessageSubWindow>(this.transform);
                    _messageSubWindow.initBuilding(_buildingId, _messageId);
                    // Picking a message disables the message button until the scheduled timeout
                    // re-enables it.
                    _messageSubWindow.onSelected += delegate() {
                        updateMessageSubWindowButtonInteractable(false);
                    };
                    _messageSubWindow.onHide += delegate() {
                        toggleSubWindow(_messageSubWindow.gameObject, false);
                    };
                }
                toggleSubWindow(_messageSubWindow.gameObject, true);
            });
            _hideStatisticsButton.onClick.AddListener(delegate() {
                toggleSubWindow(_infoSubWindow, false);
            });
            _showStatisticsButton.onClick.AddListener(delegate() {
                toggleSubWindow(_infoSubWindow, true);
            });
            // Starts with the statistics panel hidden. Going through toggleSubWindow also shows
            // the statistics button, sets the window watch and dispatches the UI mode event.
            toggleSubWindow(_infoSubWindow, false);
            // _statisticsItem serves only as a template; setAttackStatistics shows copies of it.
            _statisticsItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Takes object because it is also the scheduler callback, which receives true as payload.
        /// Passing false schedules a later call with true, so the button stays disabled for
        /// MessageSubWindowTimeout and is then re-enabled.
        /// </summary>
        private void updateMessageSubWindowButtonInteractable(object valueObj) {
            // Returns early when the button is gone, for example when the scheduled call arrives
            // after the window was destroyed.
            if(_messageSubWindowButton == null) {
                return;
            }
            bool value = (bool)valueObj;
            if(!value) {
                _scheduler.instance.schedule(MessageSubWindowTimeout, updateMessageSubWindowButtonInteractable, true);
            }
            _messageSubWindowButton.interactable = messageOnTimeout = value;
        }

        private bool messageOnTimeout;

        /// <summary>
        /// Shuts down the presenter together with the window, if one was assigned.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            if(presenter != null) {
                presenter.shutdown();
            }
        }

        public void setTitle(string titleBuildingId) {
            // The title text comes from the PvpBuildingName localization path for the given id.
            _buildingName.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.PvpBuildingName(titleBuildingId));
        }

        /// <summary>
        /// A pending reward gives ColorAction whoever the owner is; otherwise owners get ColorInfo
        /// and others ColorWarning. For example, isOwner true with hasReward false paints the
        /// slider, inner bar and self text in ColorInfo.
        /// </summary>
        public void setOwnerProfile(bool isOwner, bool hasReward, string messageId, ProfileId profile) {
            Color claimColor = hasReward ? GUIConstant.ColorAction : (isOwner ? GUIConstant.ColorInfo : GUIConstant.ColorWarning);
            _progressSlider.GetComponent<Image>().color = claimColor;
            _progressInner.color = claimColor;
            ownerSelf = isOwner;
            if(isOwner) {
                _ownerSelfText.color = claimColor;
                if(_ownerProfile != null) {
                    _ownerProfile.gameObject.SetActive(false);
                }
            } else {
                // The owner widget is loaded once and placed directly after the title among its
                // siblings. Later calls reuse it with a new profile id.
                if(_ownerProfile == null) {
                    _ownerProfile = guiLoader.instance.loadWidget<ProfileView>(_ownerProfileTitle.transform.parent);
                    _ownerProfile.transform.SetSiblingIndex(_ownerProfileTitle.transform.GetSiblingIndex() + 1);
                    _ownerProfile.init(TopProfileSize);
                }
                _ownerProfile.update(profile.id.ToString());
            }
            // Stored for the taunt panel, which reads it when it is first loaded.
            _messageId = messageId;
            _messageButtonDisabler.toggle(OwnerWatch, isOwner);
        }

        public void setRewards(RecompenseHelper rewards, RecompenseHelper rewardsAdditional) {
            // The rewards heading depends only on the main rewards being non-empty. The additional
            // rewards go to the panel without affecting it.
            RecompenseInfo info = rewards.getInfo();
            _rewardsText.SetActive(!info.isEmpty);
            _rewardPanel.setRewards(rewards, rewardsAdditional);
        }

        public void setTroopList(IList<GOHero> heroes) {
            setTroopList(heroes, true);
        }

        /// <summary>
        /// Hides the stats panel currency while the statistics sub-window is open.
        /// </summary>
        public void updateCurrencyVisible() {
            if(_infoSubWindow != null) {
                Game.SceneObjects.StatsPanel.instance.currencyVisible = !_infoSubWindow.activeSelf;
            }
        }

        /// <summary>
        /// An empty or null list hides the list. On the first fill, or when the hero count changes,
        /// the list is replaced whole; otherwise it is replaced slot by slot so onResetData can animate each change.
        /// </summary>
        private void setTroopList(IList<GOHero> current, bool notFromEnhanced) {
            _log.instance.LogFormat(LogTag, "updating troops list to: {0}", current.toString(troop => troop.HeroName));
            if(current == null || current.Count == 0) {
                _troopsList.gameObject.SetActive(false);
                return;
            }
            ItemsListViewEventModel<GOHero> vm = _troopsList.viewModel as ItemsListViewEventModel<GOHero>;
            IList<GOHero> was = vm.current;
            _troopsList.gameObject.SetActive(true);
            // Clears the HeroPortraitGroup animation group on the window's AnimatorController
            // before the list contents change.
            GetComponent<AnimatorController>().removeGroup("HeroPortraitGroup");
            // For example, three heroes replaced by four takes this branch and rebuilds the list.
            // Three replaced by three goes slot by slot.
            if(was.Count != current.Count) {
                vm.replace(current);
                vm.refresh();
                return;
            } else {
                // Indexes current by the previous count; both lists have the same count here.
                for(int i = 0;i < was.Count;i++) {
                    vm.replace(was[i], current[i]);
                }
            }
        }

        public void setTopList(IList<ProfileBase> top) {
            // Rebuilds from scratch on each call: old entries are destroyed, then one square
            // ProfileView per profile is added in list order. An empty list leaves the container
            // empty.
            _tops.destroyChildren();
            for(int i = 0;i < top.Count;i++) {
                ProfileBase player = top[i];
                ProfileView profileView = guiLoader.instance.loadWidget<ProfileView>(_tops);
                profileView.init(TopProfileSize, layout => layout.preferredWidth = layout.preferredHeight = TopProfileSize);
                profileView.update(player.id.ToString());
            }
        }

        public void setAttackStatistics(int captures, int attacks) {
            const string attacksKey = "attacks";
            const string capturesKey = "captures";
            // The attacks and captures labels are copies of _statisticsItem created on the first
            // call. Later calls find them again by name under the template's parent instead of
            // duplicating them.
            Text attacksText = _statisticsItem.transform.parent.gameObject.findChild<Text>(attacksKey);
            Text capturesText;
            if(attacksText == null) {
                attacksText = _statisticsItem.dupe();
                attacksText.gameObject.SetActive(true);
                capturesText = _statisticsItem.dupe();
                capturesText.gameObject.SetActive(true);
                attacksText.name = attacksKey;
                capturesText.name = capturesKey;
            } else {
                capturesText = _statisticsItem.transform.parent.gameObject.findChild<Text>(capturesKey);
            }
            // Each label shows the localized string for its key with its count formatted in.
            attacksText.text = localization.translate(_statisticsItem, attacksKey).format(attacks).text;
            capturesText.text = localization.translate(_statisticsItem, capturesKey).format(captures).text;
        }

        public void updateName(bool isOwner, bool isLocked) {
            // Renames the GameObject to the type name, appending " (Own)" only when owned and not
            // locked, giving for example PVPBuildingWindow (Own).
            name = string.Format("{0}{1}", GetType().Name, isOwner && !isLocked ? " (Own)" : string.Empty);
        }

        public void lockMe(string lockedText, LockReason reason) {
            // The container is created on the first lock and reused. init gets _missionLocked in
            // its first array and the six action buttons in its second, and the lock is placed
            // under the locked button's parent.
            locker = locker ?? new LockableContainer();
            locker.init(new[] {
                _missionLocked
            }, new[] {
                _messageSubWindowButton.gameObject,
                _showStatisticsButton.gameObject,
                _buttonFight.gameObject,
                _buttonClaim.gameObject,
                _buttonLocked.gameObject,
                _buttonClosed.gameObject
            });
            locker.lockMe(this, _buttonLocked.transform.parent, lockedText, null, reason);
        }

        public void unlockMe() {
            locker.unlockNotNull();
        }

        private void toggleSubWindow(GameObject subWindow, bool show) {
            // The flag is set before the event is dispatched so that listeners reading uiMode see
            // the new state.
            _additionalWindowShowed = show;
            subWindow.SetActive(show);
            // The statistics button is the inverse of the sub-window: it is hidden while any
            // sub-window is open.
            _showStatisticsButton.gameObject.SetActive(!show);
            _messageButtonDisabler.toggle(WindowWatch, !show);
            _eventDispatcher.instance.executeEventImmediately("interface_uimodechanged", null);
            TryReady();
        }
    }
}
