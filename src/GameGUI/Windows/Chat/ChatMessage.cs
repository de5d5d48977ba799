/*
 * Renders one entry of a chat carousel from a Message, which may be a plain message, a hero-card
 * request or a service ban notice. SetEnvironment must run before Init, because Init calls the
 * _onSeen callback without a null check. Init chooses the visuals by message type, and by whether
 * the writer is the local user: the user's own entries go right and other entries go left. Height
 * is fixed for requests, reused from Data.size, or measured on the next OnRenderObject and stored
 * back into the message. Click handlers toggle the copy and report buttons and pass donate, report
 * and context actions to the owner's callbacks, while a "profile_update" event refreshes ban
 * notices with the banned user's name.
 */
namespace GameGUI.Windows.Chat
{
    using Core;
    using Core.Utilities;
    using Core.Utilities.UniPasteBoard;
    using Data;
    using Data.GameObjects;
    using Data.GameObjects.Chat;
    using static Data.Localization;
    using Game.Auxiliary;
    using System;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class ChatMessage : MonoBehaviour, ICarouselItem<Message>, IDisposable
    {
        [SerializeField]
        private LayoutElement _layoutElement;
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private RectTransform _messageArea;
        [SerializeField]
        private ProfileView _profile;
        [SerializeField]
        private GameObject _nickNameGo;
        [SerializeField]
        private RectTransform _avatarBack;
        [SerializeField]
        private Image _avatarBackImg;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private GameObject _banIcon;
        [SerializeField]
        private Text _timeText;

        [SerializeField]
        private Text _mainMessage;
        [SerializeField]
        private Button _messageBtn;
        [SerializeField]
        private Button _copyBtn;
        [SerializeField]
        private Button _reportBtn;
        [SerializeField]
        private TextMeshProUGUI _reportText;
        [SerializeField]
        private Image _reportImg;
        [SerializeField]
        private RectTransform _reportTooltipAnchor;
        [SerializeField]
        private RectTransform _alreadyReportedGo;

        [SerializeField]
        private Text _systemMessageTitle;

        [SerializeField]
        private GameObject _request;
        [SerializeField]
        private Image _heroAvatar;
        [SerializeField]
        private Text _counts;
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private RectTransform _sliderRect;
        [SerializeField]
        private Image _additionalProgress;
        [SerializeField]
        private Text _donateBtnText;
        [SerializeField]
        private ButtonExtended _donateBtn;
        [SerializeField]
        private Image _donateSprite;
        [SerializeField]
        private Text _requestLabel;
        [SerializeField]
        private Text _cardsHave;
        [SerializeField]
        private GameObject _requestDataObj;
        [SerializeField]
        private GameObject _loading;
        protected LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();

        /// <summary>
        /// Local user's id, set by SetEnvironment; comparing it with the writer's id picks the
        /// side, donate versus info behaviour, and whether reporting is offered.
        /// </summary>
        private long _selfUserId;
        private string currentRequestId;
        /// <summary>
        /// Last donate status seen by requestDataUpdate; getToolTipInfo picks the tooltip text from
        /// it.
        /// </summary>
        private DonateStatus currentDonateStatus;
        private Tooltip.Settings tooltipSettings;
        private Tooltip _tooltip;

        /// <summary>
        /// Writer of the currently shown message, set in Init and checked by the click handlers.
        /// </summary>
        private long _userId;

        private const float MarginSmall = 180f;
        private const float MarginLarge = 248f;
        /// <summary>
        /// Extra height added to the text's preferred height to fit the title row, for both
        /// measured messages and service notices.
        /// </summary>
        private const float TitleHeight = 140f;
        /// <summary>
        /// Fixed minimum height for request entries; these skip text measurement entirely.
        /// </summary>
        private const float RequestHeight = 385.5f;

        /// <summary>
        /// Set by updateReport; when false, a report click only shows the limit tooltip.
        /// </summary>
        private bool _canReport = false;

        public Message Data { get; set; }

        public RectTransform Rect
        {
            get
            {
                return transform as RectTransform;
            }
        }

        private const string InfoLoc = "clans/clan_window/chat/button/hero_request_donators";
        private const string DonateLoc = "clans/clan_window/chat/button/donate";
        private const string DonateLimit = "hero_donate_unable_limit";
        private const string DonateRarityLimit = "hero_donate_rarity_unable_limit";
        private const string DonateHaventCard = "hero_donate_unable_no_cards";
        private const string DonateCardOnRequest = "hero_donate_unable_you_request";
        private const string CardsHaveLoc = "clans/clan_window/chat/user_hero_request_you_count";

        private const string ReportLoc = "chat/button/report";
        private const string ModeratedLoc = "chat/message/moderated";

        private const string SystemMessageTitleLoc = "chat/system_message/title";
        private ICarouselItem<Message> _carouselItemImplementation;

        private Action<string, Action<RecompenseHelper>> _onDonateHero;
        private Action<int, int> _onMessageReport;
        private Action<string> _onShowInfo;
        private Action<int, int> _onActivateContext;
        private Action<string, int, int> _onSeen;
        /// <summary>
        /// One-shot flag: when true, the next OnRenderObject measures the text, stores the height
        /// and clears the flag.
        /// </summary>
        private bool _calculateSize;

        /// <summary>
        /// Clearing each button before adding a listener leaves exactly one handler per button even
        /// if Awake's wiring ran before; the copy button is optional and is null-checked here but
        /// not in the click handlers.
        /// </summary>
        public void Awake()
        {
            tooltipSettings = new Tooltip.Settings(_donateBtn.gameObject);
            _messageBtn.onClick.RemoveAllListeners();
            _reportBtn.onClick.RemoveAllListeners();
            _messageBtn.onClick.AddListener(onMessageClick);
            _reportBtn.onClick.AddListener(onReportClick);
            if (_copyBtn != null)
            {
                _copyBtn.onClick.RemoveAllListeners();
                _copyBtn.onClick.AddListener(onCopyClick);
            }

            _reportText.text = _localization.instance.localizedOrKey(ReportLoc);
            _eventDispatcher.instance.addEventListener("profile_update", profileLoad);
        }

        /// <summary>
        /// Removes the same handler Awake added, so the dispatcher stops calling profileLoad once
        /// this object is gone.
        /// </summary>
        public void OnDestroy()
        {
            _eventDispatcher.instance.removeEventListener("profile_update", profileLoad);
        }

        /// <summary>
        /// Only stores the values; Init and the click handlers read them later, so this call has to
        /// come first.
        /// </summary>
        public void SetEnvironment(long userID, Action<string> onShowInfo, Action<string, Action<RecompenseHelper>> onDonateHero, Action<int, int> onMessageReport, Action<int, int> onActivateContext, Action<string, int, int> onSeen)
        {
            _selfUserId = userID;
            _onShowInfo = onShowInfo;
            _onDonateHero = onDonateHero;
            _onMessageReport = onMessageReport;
            _onActivateContext = onActivateContext;
            _onSeen = onSeen;
        }

        public void Clear()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Measurement waits until render time so the text's preferredHeight reflects the assigned
        /// text; e.g. a preferred height of 300 gives 300 + 140 = 440, which is stored in Data.size
        /// so the next Init of the same message reuses it.
        /// </summary>
        private void OnRenderObject()
        {
            if (_calculateSize)
            {
                Data.size = _mainMessage.preferredHeight + TitleHeight;
                _layoutElement.minHeight = Data.size;
                _calculateSize = false;
            }
            // Full opacity is forced on every render, not only after measuring.
            _canvasGroup.alpha = 1;
        }

        /// <summary>
        /// Layout for other users' entries; the donate label is set before the early return, so it
        /// is refreshed even when the bubble is already on the left.
        /// </summary>
        [ContextMenu("leftize")]
        public void leftize()
        {
            _donateBtnText.text = _localization.instance.localizedOrKey(DonateLoc);
            // backgroundPositionChanged returns false when the area already has the left offsets,
            // which skips recolouring and re-anchoring.
            if (!backgroundPositionChanged(true))
            {
                return;
            }
            _background.color = GUIConstant.OtherOurClanColor;

            // Anchors the avatar to the top-left corner with no offset.
            _avatarBack.pivot = _avatarBack.anchorMax = new Vector2(0, 1);
            _avatarBack.anchorMin = _avatarBack.anchorMax = new Vector2(0, 1);
            _avatarBack.anchoredPosition = new Vector2(0, 0);
            _avatarBackImg.color = GUIConstant.ColorInfo;

            // Anchors the reported marker to the right edge with a left pivot, so it extends
            // outward to the right of the bubble.
            _alreadyReportedGo.anchorMin = new Vector2(1, 0);
            _alreadyReportedGo.anchorMax = new Vector2(1, 1);
            _alreadyReportedGo.pivot = new Vector2(0, 0.5f);
        }

        /// <summary>
        /// Layout for the local user's own entries, where the donate button becomes an info button
        /// with its own sprite and label.
        /// </summary>
        [ContextMenu("rightize")]
        public void rightize()
        {
            _donateSprite.sprite = GUIConstant.ButtonInfo;
            _donateBtnText.text = _localization.instance.localizedOrKey(InfoLoc);
            if (!backgroundPositionChanged(false))
            {
                return;
            }
            _background.color = GUIConstant.PlayerClanColor;

            _avatarBack.pivot = _avatarBack.anchorMax = new Vector2(1, 1);
            _avatarBack.anchorMin = _avatarBack.anchorMax = new Vector2(1, 1);
            _avatarBack.anchoredPosition = new Vector2(0, 0);
            _avatarBackImg.color = GUIConstant.ColorAction;

            // Mirror of leftize: the marker sits on the left edge and extends leftward.
            _alreadyReportedGo.anchorMin = new Vector2(0, 0);
            _alreadyReportedGo.anchorMax = new Vector2(0, 1);
            _alreadyReportedGo.pivot = new Vector2(1, 0.5f);
        }

        /// <summary>
        /// Sets up all visuals for one message; the height mode is chosen first, and the seen
        /// callback fires before any visual work.
        /// </summary>
        public void Init(Message data)
        {
            Data = data;
            calculateELementSize();

            _onSeen(Data.room_id, Data.chunk, Data.chunk_ident);

            _userId = data.user_id;
            // Names the GameObject by chunk and ident so entries can be told apart in the
            // hierarchy.
            name = data.chunk + " " + data.chunk_ident;
            if (data.messageType == MessageType.service)
            {
                // Service notices take their own path and skip the time, profile, side and report
                // setup below.
                setServiceMessage(data.serviceMessage);
            }
            else
            {
                activateMessageVisual();
                _profile.update(data.user_id.ToString());

                _timeText.text = data.shortMonthTime ?? string.Empty;
                setMessageTimer(data.serverDateTime);
                // Requests show the request panel and hide the main text; plain messages do the
                // opposite.
                _request.SetActive(data.messageType == MessageType.request);
                _mainMessage.gameObject.SetActive(!(data.messageType == MessageType.request));
                switch (data.messageType)
                {
                    case MessageType.message:
                        setMessageData(data.message);
                        break;
                    case MessageType.request:
                        setRequestData(data);
                        break;
                }
                // The side is applied after the content is set.
                if (_selfUserId == data.user_id)
                {
                    rightize();
                }
                else
                {
                    leftize();
                }

                _banIcon.SetActive(data.isWriterBanned);

                // A moderated message gets the label appended, and setModeratedData forces a new
                // measurement even when a size was cached.
                if (data.status == Status.moderated)
                {
                    setModeratedData(data.message);
                }
                // The marker shows only for plain messages whose status is not_moderated or
                // reported; requests and moderated messages hide it.
                var activeAlreadyReported = data.messageType == MessageType.message && (data.status == Status.not_moderated || data.status == Status.reported);
                _alreadyReportedGo.gameObject.SetActive(activeAlreadyReported);
                // Copy and report buttons always start hidden; onMessageClick reveals them.
                _reportBtn.gameObject.SetActive(false);
                if (_copyBtn != null)
                {
                    _copyBtn.gameObject.SetActive(false);
                }
                updateReport(data.canReport);
            }
        }

        public void SetPreview(Message data)
        {
            var msg = data.messageType == MessageType.message ? data.message : "1\n1\n1\n1";
        }

        /// <summary>
        /// Stores the flag and greys both the report text and the icon when reporting is
        /// unavailable.
        /// </summary>
        public void updateReport(bool canReport)
        {
            _canReport = canReport;
            _reportText.color = canReport ? Color.white : GUIConstant.settings.primaryColors.paltry;
            _reportImg.color = _reportText.color;
        }

        private void activateMessageVisual()
        {
            activateMessagItems(true);
            _mainMessage.alignment = TextAnchor.UpperLeft;
            _mainMessage.fontSize = 52;
            _systemMessageTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Does nothing when no IGUITimer is registered or the time text is absent; otherwise it
        /// registers an updating timer on _timeText that formats with formatTimeLeft.
        /// </summary>
        private void setMessageTimer(DateTime serverDateTime)
        {
            var guiTimer = TheGame.ioc.getClass<IGUITimer>();
            if (guiTimer != null && _timeText != null)
            {
                guiTimer.createUpdateTimer(GUITimerSettings
                    .fromIncrementDuration(_timeText, serverDateTime, 3600L)
                    .apply(Common.TimeFormatter.formatTimeLeft));
            }
        }

        /// <summary>
        /// Appends the coloured moderated label after the original text; because the text grows,
        /// the flag requests a fresh height measurement.
        /// </summary>
        private void setModeratedData(string msg)
        {
            var moderatedMessage = msg + " " + _localization.instance.localizedOrKey(ModeratedLoc).colorize("06B1E0FF");

            setMessageData(moderatedMessage);
            _calculateSize = true;
        }

        /// <summary>
        /// Request entries use the fixed height; a Data.size of 0 means the message was never
        /// measured, so measuring is deferred to OnRenderObject; any other value is applied
        /// directly.
        /// </summary>
        private void calculateELementSize()
        {
            if (Data.messageType == MessageType.request)
            {
                _calculateSize = false;
                _layoutElement.minHeight = RequestHeight;
            }
            else if (Data.size == 0)
            {
                _calculateSize = true;
            }
            else
            {
                _calculateSize = false;
                _layoutElement.minHeight = Data.size;
            }
        }

        /// <summary>
        /// Only offsetMin is compared to detect the current side. Left uses 140 from the left and
        /// 208 from the right; right uses 208 and 140. Returns true only when the offsets were
        /// changed.
        /// </summary>
        private bool backgroundPositionChanged(bool toLeft)
        {
            var offsetMinVector = toLeft ? new Vector2(140, 0) : new Vector2(208, 0);
            if (_messageArea.offsetMin == offsetMinVector)
            {
                return false;
            }
            var offsetMaxVector = toLeft ? new Vector2(-208, 0) : new Vector2(-140, 0);
            _messageArea.offsetMin = offsetMinVector;
            _messageArea.offsetMax = offsetMaxVector;
            return true;
        }

        private void setMessageData(string msg)
        {
            _mainMessage.text = msg;
            _requestLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// A null requestMessage leaves all request visuals untouched.
        /// </summary>
        private void setRequestData(Message data)
        {
            if (data.requestMessage != null)
            {
                _mainMessage.text = new string('*', 200);
                currentRequestId = data.requestMessage.id;
                _heroAvatar.sprite = data.requestMessage.avatar;
                slider.maxValue = data.requestMessage.goal;
                requestDataUpdate(data.requestMessage);
                // Replacing the listener means only the closure over the latest data fires on a
                // donate click.
                _donateBtn.onClick.RemoveAllListeners();
                _donateBtn.onClick.AddListener(() => onDonateClick(data));
                _requestLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Starts from the right layout, then hides the bubble parts and shows a centred, larger
        /// text under a system title.
        /// </summary>
        private void setServiceMessage(ServiceMessage message)
        {
            rightize();
            activateMessagItems(false);
            _mainMessage.alignment = TextAnchor.UpperCenter;
            _mainMessage.fontSize = 60;

            _systemMessageTitle.gameObject.SetActive(true);
            _systemMessageTitle.text = _localization.instance.localizedOrKey(SystemMessageTitleLoc);

            _alreadyReportedGo.gameObject.SetActive(false);

            // The name first comes from the message itself; profileLoad can replace it once the
            // user's profile loads.
            updateServiceMessageText(message.banUserName, Data.serviceMessage.banTime, Data.serviceMessage.isPrivate);
        }

        /// <summary>
        /// Reacts only when this entry is a service notice whose banned user id equals the event
        /// payload as a string, then rewrites the text with the loaded user name.
        /// </summary>
        private void profileLoad(object id)
        {
            var userId = id as string;
            if (Data.messageType == MessageType.service)
            {
                var usersLibrary = TheGame.ioc.getClass<IUsersLibrary>();
                if (Data.serviceMessage.banUserId == userId)
                {
                    usersLibrary.getUser(userId, user =>
                    {
                        updateServiceMessageText(user.name, Data.serviceMessage.banTime, Data.serviceMessage.isPrivate);
                    });
                }
            }
        }

        /// <summary>
        /// Builds the format arguments for the localized reason. For a private ban, {0} is the ban
        /// time; otherwise {0} is the coloured name and {1} is the ban time. The height is set
        /// right away rather than deferred.
        /// </summary>
        private void updateServiceMessageText(string name, string banTime, bool isPrivate)
        {
            var title = new List<string>();

            if (isPrivate)
            {
                title.Add(banTime);
            }
            else
            {
                title.Add(name.colorize("06B1E0FF"));
                title.Add(banTime);
            }

            var message = string.Format(_localization.instance.localizedOrKey(Data.serviceMessage.locReason), title.ToArray());
            _mainMessage.text = message;
            _layoutElement.minHeight = _mainMessage.preferredHeight + TitleHeight;
            _mainMessage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Toggles the bubble elements that service notices hide and regular entries show.
        /// </summary>
        private void activateMessagItems(bool isActive)
        {
            _request.gameObject.SetActive(isActive);
            _timeText.gameObject.SetActive(isActive);
            _background.gameObject.SetActive(isActive);
            _avatarBack.gameObject.SetActive(isActive);

            _nickNameGo.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// A goal of 0 shows the loading indicator instead of the counts.
        /// </summary>
        private void requestDataUpdate(object obj)
        {
            var data = (RequestMessage)obj;

            if (data != null)
            {
                if (data.goal == 0)
                {
                    _requestDataObj.SetActive(false);
                    _loading.SetActive(true);
                }
                else
                {
                    _requestDataObj.SetActive(true);
                    _loading.SetActive(false);
                    // Shown as "count/goal", e.g. "6/10".
                    _counts.text = string.Format("{0}/{1}", data.count, data.goal);
                    _cardsHave.gameObject.SetActive(!data.isPlayerRequest);
                    if (!data.isPlayerRequest)
                    {
                        _cardsHave.text = string.Format(_localization.instance.localizedOrKey(CardsHaveLoc), data.cardsHave);
                    }
                    // The slider shows others' donations, and the extra bar shows the local user's
                    // share. E.g. count 6, ownDonate 2, goal 10 and a width of 500 give a slider
                    // value of 4 and an extra bar width of 500 * 2/10 = 100.
                    slider.value = data.count - data.ownDonate;

                    var sliderSize = _additionalProgress.rectTransform.sizeDelta;
                    sliderSize.x = _sliderRect.rect.width * (data.goal == 0 ? 1 : (float)data.ownDonate / data.goal);
                    _additionalProgress.rectTransform.sizeDelta = sliderSize;
                }
            }
            // Any open tooltip is hidden because the donate status it explained may have changed.
            if (_tooltip != null)
            {
                _tooltip.hide();
            }
            currentDonateStatus = data.donateStatus;
            // The button sprite is the action sprite only when donating is possible, and the
            // locked sprite otherwise.
            _donateSprite.sprite = currentDonateStatus == DonateStatus.possible ? GUIConstant.ButtonAction : GUIConstant.ButtonLocked;
        }

        /// <summary>
        /// Rebuilds the tooltip settings from currentDonateStatus. The overall limit adds an end
        /// time and a pre-timer count, the rarity limit passes limitCount as a format argument, and
        /// any other status leaves the state empty.
        /// </summary>
        private void getToolTipInfo(RequestMessage data)
        {
            tooltipSettings = new Tooltip.Settings(_donateBtn.gameObject);

            string loc = string.Empty;
            object[] injection = null;

            switch (currentDonateStatus)
            {
                case DonateStatus.alldonateLimit:
                    loc = DonateLimit;
                    tooltipSettings.timeEnd = data.donateLimitTimeEnd;
                    tooltipSettings.preTimerInjection = data.limitCount.ToString();
                    break;
                case DonateStatus.cardOnRequest:
                    loc = DonateCardOnRequest;
                    break;
                case DonateStatus.haventCard:
                    loc = DonateHaventCard;
                    break;
                case DonateStatus.raritydonateLimit:
                    loc = DonateRarityLimit;
                    injection = new object[] { data.limitCount };
                    break;
            }

            tooltipSettings.state = loc;
            tooltipSettings.injections = injection;
        }

        /// <summary>
        /// On another user's request, a possible donation goes through _onDonateHero with a
        /// continuation that shows the reward at the button; any other status shows a tooltip
        /// explaining why. On the user's own request, the info callback receives the request id.
        /// </summary>
        private void onDonateClick(Message data)
        {
            if (_selfUserId != data.user_id)
            {
                // This branch reads the status on the message, while the tooltip text uses
                // currentDonateStatus from the last update.
                if (data.requestMessage.donateStatus == DonateStatus.possible)
                {
                    if (_onDonateHero != null)
                    {
                        _onDonateHero(data.requestMessage.id, recompense =>
                        {
                            RewardBlender.load().showUI(_donateBtn.transform.position, recompense);
                        })
                        ;
                    }
                }
                else
                {
                    getToolTipInfo(data.requestMessage);
                    _tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(transform);
                    _tooltip.show(tooltipSettings);
                }
            }
            else
            {
                if (_onShowInfo != null)
                {
                    _onShowInfo(data.requestId);
                }
            }
        }

        /// <summary>
        /// Only plain messages react. Copy always toggles, but report toggles only for another
        /// user's not_moderated message. The context callback gets the chunk pair when the menu is
        /// open and (-1, -1) otherwise, the same pair that copy and report send when they close it.
        /// </summary>
        private void onMessageClick()
        {
            if (Data.messageType == MessageType.message)
            {
                _copyBtn.gameObject.SetActive(!_copyBtn.gameObject.activeSelf);
                if (_selfUserId != _userId)
                {
                    if (Data.status == Status.not_moderated)
                    {
                        _reportBtn.gameObject.SetActive(!_reportBtn.gameObject.activeSelf);
                    }
                }

                if (_onActivateContext != null && _copyBtn.gameObject.activeSelf)
                {
                    _onActivateContext(Data.chunk, Data.chunk_ident);
                }
                else
                {
                    _onActivateContext(-1, -1);
                }
            }
        }

        /// <summary>
        /// Copies the stored message text, which never includes the moderated label, then clears
        /// the context and hides both buttons.
        /// </summary>
        private void onCopyClick()
        {
            UniPasteBoard.SetClipBoardString(Data.message);
            _onActivateContext(-1, -1);
            closeSubMenu();
        }

        public void closeSubMenu()
        {
            _reportBtn.gameObject.SetActive(false);
            _copyBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reports only when allowed, written by another user and not yet moderated; it closes the
        /// menu before passing the chunk pair on. When reporting is allowed but the other checks
        /// fail, the click does nothing.
        /// </summary>
        private void onReportClick()
        {
            if (_canReport)
            {
                if (_selfUserId != _userId)
                {
                    if (Data.status == Status.not_moderated)
                    {
                        _onActivateContext(-1, -1);
                        closeSubMenu();

                        if (_onMessageReport != null)
                        {
                            _onMessageReport(Data.chunk, Data.chunk_ident);
                        }
              
                    }
                }
            }
            else
            {
                // Shown at the report tooltip anchor whenever reporting is not allowed.
                Tooltip.show("report_limit", _reportTooltipAnchor);
            }
            
        }
    }
}
