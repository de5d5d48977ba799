/*
 * Profile widget that shows a user's avatar, nickname, online status and lock icon. update fills
 * it in and colours it, and forces the viewer's own profile to online. Clicking the avatar or
 * nickname opens the profile presenter, or shakes the lock for a locked profile of another user.
 * The widget refreshes itself on "profile_update" events, subscribing in Awake and unsubscribing
 * in OnDestroy.
 */
using Common;
using Platform;
using Data.GameObjects;
using GameGUI.Windows.Profile;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	public class ProfileView : GUIView
	{
	    /// <summary>
	    /// Localization key format, filled with either the status value or statusLastTime.
	    /// </summary>
	    private const string statusLoc = "dialog/player/status/{0}";
	    private const string statusLastTime = "time_ago";
	    
	    private const int DottWidth = 40;
	    
		public Image _avatar;
		[SerializeField] private Image _statusIcon;
        [SerializeField] private Image _lockedIcon;
        [SerializeField] private Text _nickName;
        [SerializeField] private GameObject _empty;

	    [SerializeField] private bool _isInteractiveElement = true;

	    [SerializeField] private TMPro.TextMeshProUGUI _status;
	    private bool _showFullStatus;
	    public float additionalCut = 0;

	    private bool _locked;
	    private bool _mapIcon; 

	    private long _userId;

	    private bool _customColor;

        public event System.Action onProfileClick;
		public event System.Action onProfileClickFailed;
	    
	    public bool isUserProfile { get; private set; }

		private Data.GameObjects.ProfileStatus _profileStatusstatus;
	    private Image _avatarBackImg;

	    public Data.GameObjects.ProfileStatus profileStatus
	    {
	        get { return _profileStatusstatus; }
        }
	    
	    public long _selfUserId
	    {
		    get { return TheGame.ioc.getClass<Game.IPlayerState>().playerId; }
	    }
		
		private LazyInjection<Core.IEventDispatcher> _eventDispatcher = new LazyInjection<Core.IEventDispatcher>();
		
		private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		private readonly LazyInjection<Server.IServerTime> _serverTime = new LazyInjection<Server.IServerTime>();

		protected override void Awake()
		{
			base.Awake();
			
			// Click handlers are attached only for interactive views; getOrAddComponent reuses an
			// existing Button.
			if (_avatar != null && _isInteractiveElement)
			{
				_avatar.gameObject.getOrAddComponent<Button>().onClick.AddListener(openProfileAction);
			}

			if (_isInteractiveElement)
			{
				_nickName.gameObject.getOrAddComponent<Button>().onClick.AddListener(openProfileAction);
			}
		    
		    _eventDispatcher.instance.addEventListener("profile_update", profileUpdated);
			isUserProfile = false;
		}

		/// <summary>
		/// Trims the nickname on every render, using additionalCut as extra margin.
		/// </summary>
		private void OnRenderObject()
		{
			_nickName.CutNickName(additionalCut);
		}

		/// <summary>
		/// Affects only later update calls; the current status text is not rebuilt.
		/// </summary>
		public void setShowFullStatus(bool val)
		{
			_showFullStatus = val;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			_eventDispatcher.instance.removeEventListener("profile_update", profileUpdated);
		}

		public static ProfileView load(Transform parent)
		{
			return TheGame.ioc.getClass<IGUILoader>().loadWidget<ProfileView>(parent);
		}

		/// <summary>
		/// Sets the avatar container to a square of avatarSize. A map icon later keeps update from
		/// overriding the nickname colour.
		/// </summary>
		public void init(float avatarSize, System.Action<LayoutElement> layoutAction = null, bool isMap = false)
		{
			var layout = _avatar.transform.parent.GetComponent<LayoutElement>();
			layout.preferredWidth = layout.preferredHeight = avatarSize;

			if (layoutAction != null)
			{
				layoutAction(GetComponent<LayoutElement>());
			}

		    _mapIcon = isMap;
		}

	    /// <summary>
	    /// Uses id -1 and locked, so clicks shake the lock unless -1 is the viewer's own id.
	    /// </summary>
	    public void setEmpty()
	    {
		    const string empty = "ava_missing_1";

		    update(-1, GUIConstant.getAvatar(empty), "...", Data.GameObjects.ProfileStatus.offline, 0,
				GUIConstant.settings.primaryColors.info, true);
	    }

	    public void updateСustomBorder()
	    {
		    updateСustomBorder(_nickName.color);
	    }
	    /// <summary>
	    /// Tints both the nickname and the avatar background, and marks the colour as custom so
	    /// later update calls keep it.
	    /// </summary>
	    public void updateСustomBorder(Color color)
	    {
		    _nickName.color = color;
		    if (_avatarBackImg == null)
		    {
			    _avatarBackImg = _avatar.transform.parent.GetComponent<Image>();
		    }
		    _avatarBackImg.color = color;
		    _customColor = true;
	    }

	    public void updateNickColor(Color col)
	    {
		    _nickName.color = col;
		    _customColor = true;
	    }

	    /// <summary>
	    /// The stored profileStatus is the passed value, captured before the own-profile override
	    /// below, so it can differ from what is displayed.
	    /// </summary>
	    public void update(long userId, Sprite avatar, string nickName, ProfileStatus status, long last_online, Color nickNameColor, bool locked)
	    {
			_userId = userId;
			_profileStatusstatus = status;
		
		    if (_avatar != null)
		    {
			    _avatar.sprite = avatar;
		    }

		    _nickName.text = nickName;
		    _locked = locked;

		    if (userId == _selfUserId)
		    {
			    status = Data.GameObjects.ProfileStatus.online;	    
			    isUserProfile = true;
		    }

		    if (_statusIcon != null)
		    {
				Color col = GUIConstant.ColorAction;

				// Status values not listed keep the ColorAction default.
				switch (status)
				{
					case Data.GameObjects.ProfileStatus.online:
						col = GUIConstant.ColorAction;
						break;
					case Data.GameObjects.ProfileStatus.offline:
						col = GUIConstant.ColorWarningAdditional;
						break;
					case Data.GameObjects.ProfileStatus.banned:
						col = GUIConstant.ColorWarningAdditional;
						break;
				}
				
				_statusIcon.color = col;
			}

		    if (_status != null)
		    {
			    updateStatusText(status, last_online, _showFullStatus);
			    
				Color col = Color.white;

				switch (status)
				{
					case Data.GameObjects.ProfileStatus.online:
						col = Color.white;
						break;
					case Data.GameObjects.ProfileStatus.offline:
						col = GUIConstant.ColorPaltry;
						break;
					case Data.GameObjects.ProfileStatus.banned:
						col = GUIConstant.ColorWarningAdditional;
						break;
				}

				_status.color = col;
			}

		    // The server-supplied nickname colour applies only when the view is not a map icon and
		    // no custom colour was set.
		    if (!_mapIcon && !_customColor)
		    {
				_nickName.color = nickNameColor;
			}
			
		    if (_lockedIcon != null)
		    {
		        _lockedIcon.gameObject.SetActive(_locked);
                // _empty is toggled opposite to the lock, and only when a lock icon exists.
                if (_empty != null)
                    _empty.SetActive(!_locked);
			}
		}

	    /// <summary>
	    /// Any earlier timer on the status text is removed first so it cannot overwrite the new
	    /// text. A live "time ago" text is used only when full status is requested, the user is
	    /// offline, and last_online is positive and earlier than server time.
	    /// </summary>
	    private void updateStatusText(Data.GameObjects.ProfileStatus status, long last_online, bool showFullStatus = false)
	    {
		    _guiTimer.instance.tryRemoveTimer(_status);

		    if (showFullStatus && status == Data.GameObjects.ProfileStatus.offline && 
		        last_online > 0 && last_online < _serverTime.instance.nowTimestamp)
		    {
			    var locString = localization.localized(string.Format(statusLoc, statusLastTime));
			    
			    _guiTimer.instance.createUpdateTimer(
				     GUITimerSettings.timeFromStartInfinite(_status, last_online.unixTimeStampToDateTime())
					 .apply(span => string.Format(locString, span.formatTimeOneWord()).
					 firstToUpper()));
		    }
		    else
		    {
			    _status.text = localization.localized(string.Format(statusLoc, status)).firstToUpper();
			}
	    }
	    
	    /// <summary>
	    /// The profile opens when it is unlocked or it is the viewer's own; onProfileClick is
	    /// raised in both the open and the failed case.
	    /// </summary>
	    private void openProfileAction()
	    {
		    if (!_locked || _userId == _selfUserId)
            {
	            Core.IoCUtility.instantiateWithDependencies<ProfilePresenter>(TheGame.ioc, new object[] { _userId });
            }
            else
            {
                if (_lockedIcon != null) GUIUtils.shakeLock(_lockedIcon.gameObject);
                if (onProfileClickFailed != null) onProfileClickFailed();
			}

			if (onProfileClick != null)
				onProfileClick();
	    }

	    /// <summary>
	    /// Matches by comparing the user id as a string with the event payload, so a payload that
	    /// is not a string never matches.
	    /// </summary>
	    private void profileUpdated(object id)
	    {
		    string _id = id as string;

		    if (_userId.ToString() == _id)
		    {
		        this.update(_id);
		    }
	    }
	}
}
