/*
 * Drives a chat dialog made of a room list of toggles, a general message view and a request view,
 * with one of the two views shown at a time through canvas groups. The window keeps only UI state:
 * outside code pushes rooms, messages, request counts, bans and cooldowns through the public
 * methods. User actions go back out through the public Action fields. Awake wires the buttons and
 * Start wires the views' events, and most view updates branch on _currentType, which showGeneral
 * and showRequests switch.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.GameObjects.Chat;
using Game;
using Game.Auxiliary;
using GameGUI.Widgets;
using Server;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Chat {
	public class ChatWindow : GUIDialog {
		protected LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		private readonly LazyInjection<IServerTime> _serverTime = new LazyInjection<IServerTime>();
		private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();

		[SerializeField] private GUILocalized _guiLocalized;

		[SerializeField] private ChatView _chatView;
		[SerializeField] private ChatView _requestView;

		[SerializeField] private CanvasGroup _chatGroup;
		[SerializeField] private CanvasGroup _requestGroup;

		[SerializeField] private ChatMessage _messagePrefab;
		[SerializeField] private TextMeshProUGUI _troubleMsg;
		[SerializeField] private CustomInputField _messageInput;
		[SerializeField] private Button _requestBtn;
		[SerializeField] private Text _requestBtnLabel;
		[SerializeField] private Image _requestBtnSprite;
		[SerializeField] private TimerRound _cooldownTimer;

		[SerializeField] private Text _muteChanelText;
		[SerializeField] private Button _muteChanelBtn;
		[SerializeField] private Button _mutePlayerBtn;
		[SerializeField] private Text _mutePlayerText;
		[SerializeField] private Button _leaveBtn;

		[SerializeField] private Image _writeMessageImg;
		[SerializeField] private Button _writeMessageBtn;
		[SerializeField] private Transform _filters;
		[SerializeField] private Button _chatFilterGeneral;
		[SerializeField] private Button _chatFilterRequests;
		[SerializeField] private Text _requestsCount;

		[SerializeField] private GameObject _roomsGO;
		[SerializeField] private GameObject _roomGO;
		[SerializeField] private ScrollRect _menuScroll;

		[SerializeField] private GameObject _mutePlayerSubWindow;
		[SerializeField] private Button _muteSometime;
		[SerializeField] private Button _muteForever;

		[SerializeField] private GameObject _leaveSubWindow;
		[SerializeField] private Button _leaveContinue;

		/// <summary>
		/// Fallback mute length passed to onMutePlayer when the configured ban_time min or max is
		/// zero.
		/// </summary>
		private const int DefaultMute = 7200;
		private const float MessagesStartTriggerPosition = 0.9f;
		private const string RequestAvalibleBtnLoc = "clans/clan_window/chat/button/hero_request";
		private const string RequestUnableHoverLoc = "hero_request_unable";
		private const string RequestCooldownBtnLoc = "dialog/general/button/restarting";

		/// <summary>
		/// Raised by showRequests. The request view only becomes visible once setRequestsMessage is
		/// called afterwards.
		/// </summary>
		public System.Action onRequestsTabShow;

		public System.Action onMessagesStartReached;
		public System.Action<string, RoomType> onChannelChange;
		public System.Action<string> onMuteChannel;
		public System.Action<string> onLeaveChannel;
		public System.Action<int ,int > onMessageReport;
		public System.Action<int> onMutePlayer;
		public System.Action onUnMutePlayer;
		public System.Action<string> onSendMessage;
		public System.Action onDisableChat;
		public System.Action onRequestClick;
		public System.Action<string> onDonatorsClick;
		public System.Action<string, System.Action<RecompenseHelper>> onDonateHero;

		/// <summary>
		/// Together these pick what the request button does: call onRequestClick, show the "unable"
		/// tooltip, or show the cooldown timer tooltip.
		/// </summary>
		private bool _requestAvalible;
		private bool _requestCoolDown;
		private int _prevRequestsCount;

		private string _currentChannel;
		private bool _curretChMuteState;
		/// <summary>
		/// False while the current room carries a ban. _canAddMessageExpiredAt is written only when
		/// a ban is applied, so it keeps the last ban's expiry otherwise.
		/// </summary>
		private bool _canAddMessage = true;
		private long _canAddMessageExpiredAt;
		private bool _curretPrivateMuteState;

		private CustomKeyboard _customKeyb;
		private IGUITimer _guiTimer;
		/// <summary>
		/// One toggle per room id, reused across setAvailableRooms calls and removed when its room
		/// disappears from the list.
		/// </summary>
		private List<ChatToggle> _roomsMenu;

		/// <summary>
		/// Set when the chat view reports the end of its data, passed to the next SetupPoolItem in
		/// addMessages, then cleared.
		/// </summary>
		private bool _afterHistoryLoad;
		private ChatType _currentType;

		protected override void Awake () {
			base.Awake();

			// Every text change re-reads the input's touch keyboard so that Update can poll it.
			_messageInput.onValueChanged.AddListener(getKeyboard);
			_troubleMsg.gameObject.SetActive(false);
            
			// The prefab is a template, so it is hidden to keep it from showing as a message.
			_messagePrefab.gameObject.SetActive(false);
			_guiTimer = TheGame.ioc.getClass<IGUITimer>();

			// Runtime listeners are cleared before each AddListener, so wiring the buttons again
			// does not stack duplicate handlers.
			_muteSometime.onClick.RemoveAllListeners();
			_muteSometime.onClick.AddListener(onMuteSometimeClick);
			_muteForever.onClick.RemoveAllListeners();
			_muteForever.onClick.AddListener(onMuteForeverClick);

			_mutePlayerBtn.onClick.RemoveAllListeners();
			// Passing true opens the mute confirmation when the player is not muted. When the
			// player is already muted, the same click unmutes at once.
			_mutePlayerBtn.onClick.AddListener(() => onMutePlayerClick(true));
			_muteChanelBtn.onClick.RemoveAllListeners();
			_muteChanelBtn.onClick.AddListener(onMuteChannelClick);
			_leaveBtn.onClick.RemoveAllListeners();
			_leaveBtn.onClick.AddListener(() => onLeaveClick(true));
			_leaveContinue.onClick.RemoveAllListeners();
			_leaveContinue.onClick.AddListener(onLeaveClickContinue);
			
			_roomsMenu = new List<ChatToggle>();
		}

		protected override void Start () {
			base.Start();

			// Combining with += captures the Action's value at Start. A handler assigned to
			// onDonateHero, onDonatorsClick or onMessageReport later will not reach the views.
			_chatView.onDonateHero += onDonateHero;
			_chatView.onShowInfo += onDonatorsClick;
			_chatView.onMessageReport += onMessageReport;

			_requestView.onDonateHero += onDonateHero;
			_requestView.onShowInfo += onDonatorsClick;
			_chatView.onDataEnd += () => {
				_afterHistoryLoad = true;
				if (onMessagesStartReached != null) {
					onMessagesStartReached();
				}
			};

			_requestBtn.onClick.RemoveAllListeners();
			// Nothing happens while onRequestClick is unset. For example, available with no
			// cooldown sends the request, unavailable shows RequestUnableHoverLoc, and a cooldown
			// shows the timer tooltip only if the timer object is active.
			_requestBtn.onClick.AddListener(() => {
				if (onRequestClick != null) {
					if (_requestAvalible && !_requestCoolDown) {
						onRequestClick();
					} else if (!_requestAvalible) {
						Tooltip.show(RequestUnableHoverLoc, _requestBtn);
					} else if (_requestCoolDown) {
						if (_cooldownTimer.gameObject.activeSelf){
							_cooldownTimer.showTooltip();
						} 
					}
				}
			});

			_chatFilterGeneral.onClick.RemoveAllListeners();
			_chatFilterGeneral.onClick.AddListener(() => {showGeneral();});

			_chatFilterRequests.onClick.RemoveAllListeners();
			_chatFilterRequests.onClick.AddListener(() => {showRequests();});
			// General is the default tab, so only the button that switches to the other tab stays
			// visible.
			_chatFilterGeneral.gameObject.SetActive(false);

			_writeMessageBtn.onClick.RemoveAllListeners();
			_writeMessageBtn.onClick.AddListener(writeMessage);
		}

		private TouchScreenKeyboard _keyboard;

		private void getKeyboard(string text) {
			_keyboard = _messageInput.getkeyBoard();
		}

		public void Update() {
			if (_keyboard != null) {
				// The text is cleared after sending because the keyboard can still report done on
				// later frames, which would resend the same text.
				if (_keyboard.done && !_keyboard.wasCanceled && !string.IsNullOrEmpty(_keyboard.text) && _messageInput.isFocused && onSendMessage != null) {
					onSendMessage(_keyboard.text);
					_keyboard.text = string.Empty;
				}
			}
		}



		/// <summary>
		/// Listeners are told the chat is going away, and any open custom keyboard is closed before
		/// base teardown.
		/// </summary>
		protected override void OnDestroy() {
			if (onDisableChat != null) {
				onDisableChat();
			}
			if (_customKeyb != null) {
				_customKeyb.closeSend();
			}

			base.OnDestroy();
		}

		protected override void closeImpl() {
			base.closeImpl();
			// Both views are reset with empty lists so a reopened window does not show stale
			// messages.
			_chatView.SetupPoolItem(new List<Message>(), _currentType, false);
			_requestView.SetupPoolItem(new List<Message>(), _currentType, false);
			if (_customKeyb != null) {
				_customKeyb.closeSend();
			}
		}

		public void updateRequestsCount(int requestsCount, bool initial) {
			_requestsCount.text = requestsCount.ToString();

			_prevRequestsCount = requestsCount;
		}

		public void setRequestStatus(bool avalible) {
			// The label is always the "available" text. The locked or info sprite is what marks
			// availability, and lockBtnOnCooldown calls this to restore the label after a
			// cooldown.
			_requestBtnLabel.text = _localization.instance.localizedOrKey(RequestAvalibleBtnLoc);
			_requestAvalible = avalible;
			if (avalible) {
				_requestBtnSprite.sprite = GUIConstant.ButtonInfo;
			} else {
				_requestBtnSprite.sprite = GUIConstant.ButtonLocked;
			}
		}

		/// <summary>
		/// Reconciles _roomsMenu with rooms. Missing ids get a new toggle, every listed room's
		/// toggle is re-initialised, the active room is selected, and toggles whose id is no longer
		/// listed are dropped.
		/// </summary>
		public void setAvailableRooms(List<RoomInfo> rooms, string activeRoom, bool fromReboot = false) {
			var roomIndex = 0;
			var i = 0;
			foreach (var room in rooms) {
				ChatToggle toggle;
				if (!_roomsMenu.Any(x => x.id == room.id)) {
					GameObject roomObject = Instantiate<GameObject>(_roomGO, _roomsGO.transform);
					roomObject.transform.localScale = Vector3.one;
					roomObject.SetActive(true);
					toggle = roomObject.GetComponent<ChatToggle>();
					toggle.onToggleOn += activateAnotherChannel;
					_roomsMenu.Add(toggle);
				} else {
					toggle = _roomsMenu.First(x => x.id == room.id);
				}
                
				toggle.init(room.type, room.id, room.friendId, room.banInfo);
				if (room.isIgnore) {
					toggle.muteChannel(true);
					_curretChMuteState = true;
				}
				if (room.isFriendLock) {
					toggle.muteChannel(true);
				} else if (!room.isFriendLock && room.type == RoomType.@private) {
					toggle.unMuteFriend();
				}
				// For the active room, the ban state is applied here. onChannelChange is raised
				// from this method only when fromReboot is true.
				if (room.id == activeRoom) {
					roomIndex = i;
					toggle.activateToogle();
					isRoomBan(room.banInfo);
					if (fromReboot) {
						if(onChannelChange != null)
							onChannelChange(room.id, room.type);
					}
				}
				i++;
			}

			// Scrolls so the active room is roughly in view. For example, 4 rooms with the active
			// one at index 1 gives 1 - 1/4 = 0.75.
			_menuScroll.verticalNormalizedPosition = 1f - roomIndex / (float) rooms.Count;
			// The loop runs backwards so RemoveAt(j) does not shift entries that have not been
			// visited yet.
			for (int j = _roomsMenu.Count - 1; j >= 0; j--) {
				if (rooms.Any(x => x.id == _roomsMenu[j].id)) {
					continue;
				}
				var roomMenu = _roomsMenu[j];
				Debug.LogWarning("Room by id: " + roomMenu.id + " was destroyed.");
				if (roomMenu.isOn) {
					// Picks a toggle whose room is still listed. None is left only if every room
					// is gone.
					var room = _roomsMenu.FirstOrDefault(x => rooms.Any(r => r.id == x.id));
					if (room == null) {
						Debug.LogWarning("All rooms destroy!");
						close();
					} else {
						room.activateToogle();
					}
				}
				// A dropped toggle is unsubscribed and deactivated, not destroyed.
				_roomsMenu.RemoveAt(j);
				roomMenu.onToggleOn -= activateAnotherChannel;
				roomMenu.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// With index 1 on the General tab, a batch whose first message is the player's own
		/// rebuilds the view, and any other batch is inserted. With index 1 on the Request tab,
		/// request messages go to both views. Any other index rebuilds the chat view and applies
		/// skipCount.
		/// </summary>
		public void addMessages(List<Message> messages, int index, int skipCount) {
			loadingActive = false;
            bool isAddItems = false;
            _troubleMsg.gameObject.SetActive(false);
            Message firstMessage = messages.FirstOrDefault();
            if (index == 1 && _currentType == ChatType.General) {
	            if (firstMessage != null && firstMessage.user_id == _playerState.instance.playerId) {
		            _afterHistoryLoad = false;
		            _chatView.SetupPoolItem(messages, _currentType, _afterHistoryLoad);
	            } else {
		            _chatView.InsertItems(messages);
	            }

            } else if (index == 1 && _currentType == ChatType.Request) {
	            _afterHistoryLoad = false;
	            _requestView.InsertItems(messages.Where(x =>  x.messageType == MessageType.request).ToList());
	            
	            _chatView.InsertItems(messages);
	            
	            // A first message that is not a request but carries the new-message label switches
	            // the window back to the general tab.
	            if (firstMessage != null && firstMessage.messageType != MessageType.request && firstMessage.isMyNewLabel) {
		            showGeneral();
	            }
            } else {
	            _chatView.inScrolling = true;
	            _chatView.SetupPoolItem(messages, _currentType, _afterHistoryLoad);
	            isAddItems = true;
            }

            // The skip is applied only after a full rebuild in the last branch. Inserted batches
            // pass 0.
            _chatView.SkipItems(isAddItems ? skipCount : 0);
            _afterHistoryLoad = false;
		}

        public void updateRequest(RequestMessage request) {
	        _chatView.UpdateRequest(request);
	        _requestView.UpdateRequest(request);
        }
        
        public void updateMessage(Message updmessage) {
	        // Message and report updates touch only the general view, and only while it is the
	        // current tab.
	        if (_currentType == ChatType.General) {
		        _chatView.UpdateMessage(updmessage);
	        }
        }
		public void updateReportMessage() {
			if (_currentType == ChatType.General) {
				_chatView.UpdateReports();
			}
		}

		private void isRoomBan(BanInfo ban) {
			// A null ban means the player may write. Otherwise the write button gets the locked
			// sprite, and the expiry is kept for the tooltip in writeMessage.
			_canAddMessage = ban == null;
			_writeMessageImg.sprite = _canAddMessage ? GUIConstant.ButtonAction : GUIConstant.ButtonLocked;
			if (!_canAddMessage) {
				_canAddMessageExpiredAt = ban.expired_at;
			}
		}

		public void setLoading(bool isLoad, bool showMessage = true) {
			loadingActive = isLoad;
			if (showMessage) {
				// When showMessage is true, the trouble text is visible exactly when loading has
				// stopped.
				_troubleMsg.gameObject.SetActive(!isLoad);
			}
		}

		public void showChatTrouble(bool isTrouble) {
			_troubleMsg.gameObject.SetActive(isTrouble);
			if (isTrouble) {
				_guiLocalized.translate("unavailable", _troubleMsg);
			}

			// On the general tab, trouble hides the chat group and empties its view. Clearing
			// trouble makes the group visible again, but the view stays empty.
			if (_currentType == ChatType.General) {
				_chatGroup.alpha = isTrouble?0:1;
				loadingActive = false;
				_chatView.SetupPoolItem(new List<Message>(), _currentType, false);	
			}
		}

		public void showChatEmpty() {
            _troubleMsg.gameObject.SetActive(true);
            _guiLocalized.translate("empty", _troubleMsg);
            loadingActive = false;

            _chatView.SetupPoolItem(new List<Message>(), _currentType, false);
            // The current channel is marked as having seen an empty history, and both views are
            // emptied.
            _chatView.setSeenEmptyHistory(_currentChannel);
            _requestView.SetupPoolItem(new List<Message>(), _currentType, false);

		}

		public void lockBtnOnCooldown(long cooldownTime) {
            
			// The cooldown view applies only for a positive time with a GUI timer present. Zero or
			// a negative time falls through and restores the normal button through
			// setRequestStatus.
			if (_guiTimer != null && cooldownTime > 0) {
				// Moving the timer to the last sibling draws it above the button's other children.
				_cooldownTimer.transform.SetAsLastSibling();
				_cooldownTimer.showEnding(cooldownTime, ClanGOHelper.playerClanData.cooldowns.clan_hero_exp);
				_cooldownTimer.showBack(GUIConstant.ColorCooldown);
				_requestCoolDown = true;
				_requestBtnSprite.sprite = GUIConstant.ButtonRecharge;

				_requestBtnLabel.text = _localization.instance.localizedOrKey(RequestCooldownBtnLoc);
			} else {
				_cooldownTimer.hide();
				_requestCoolDown = false;
				setRequestStatus(_requestAvalible);
			}
		}

		private void activateAnotherChannel(RoomType type, string channelId, BanInfo banInfo) {

			// onChannelChange fires only for a different channel id, so re-selecting the current
			// room refreshes the controls without reloading messages.
			if(_currentChannel != channelId){
                _afterHistoryLoad = false;
				if (onChannelChange != null) {
					onChannelChange(channelId, type);
				}
			}

			_currentChannel = channelId;

			// Controls depend on room type: channel mute for division and clan, request button and
			// filters for clan only, player mute and leave for private only.
			_muteChanelBtn.gameObject.SetActive(type == RoomType.division || type == RoomType.clan);
			_requestBtn.gameObject.SetActive(type == RoomType.clan);
			_filters.gameObject.SetActive(type == RoomType.clan);
			_mutePlayerBtn.gameObject.SetActive(type == RoomType.@private);
			_leaveBtn.gameObject.SetActive(type == RoomType.@private);

            showGeneral();
			_writeMessageBtn.gameObject.SetActive(true);
						
			var room = _roomsMenu.FirstOrDefault(x => x.id == _currentChannel);
			if (room != null) {
				// Both the channel and private mute flags come from the same room.isMute value.
				_curretChMuteState = room.isMute;
				_guiLocalized.translate(_curretChMuteState ? "unmute" : "mute", _muteChanelText);                                                                                             
				_curretPrivateMuteState = room.isMute;
				_guiLocalized.translate(_curretPrivateMuteState ? "unblock" : "block", _mutePlayerText);                                                                                             
			}

			isRoomBan(banInfo);
		}

		private void writeMessage() {
			if (_canAddMessage) {
				// onSendMessage is combined at this moment, so a handler assigned to it later is
				// not forwarded by this keyboard.
				_customKeyb = CustomKeyboard.ShowKeyboard();
				_customKeyb.onSendMessage += onSendMessage;
			} else {
				// While banned, a tooltip counts down the remaining ban. Expiry 1000 and server
				// time 400 gives duration 600. Spans of a day or more use the one-word format, and
				// shorter spans use the short timer.
				var room = _roomsMenu.FirstOrDefault(x => x.id == _currentChannel);
				if (room != null) {
					var text = room.type == RoomType.@private ? "you_on_blacklist" : "blacklist";
					var logSettings = new Tooltip.Settings(_writeMessageBtn.gameObject, text) {
						duration = (int) (_canAddMessageExpiredAt - _serverTime.instance.nowTimestamp),
						timerFormat = span => span.TotalDays >= 1d
							? Common.TimeFormatter.formatTimeOneWord(span)
							: Common.TimeFormatter.formatTimeShortTimer(span)
					};
					Tooltip tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(_writeMessageBtn.transform);
					tooltip.show(logSettings);
				}
			}
		}

		public void onMutePlayerClick(bool isActive) {
            // Not muted: the isActive flag shows or hides the confirmation sub-window. Muted: the
            // room is unmuted and listeners notified, but only if onUnMutePlayer is set and the
            // current room has a toggle.
            if (!_curretPrivateMuteState) {
                _mutePlayerSubWindow.SetActive(isActive);
            } else {
                if (onUnMutePlayer != null) {
	                var room = _roomsMenu.FirstOrDefault(x => x.id == _currentChannel);
	                if (room != null) {
		                room.muteChannel(false);
		                onUnMutePlayer();
		                _curretPrivateMuteState = false;
		                _guiLocalized.translate("block", _mutePlayerText);
	                }
                }
            }
		}

		private void onMuteSometimeClick() {
			if (onMutePlayer != null) {
				var minTime = ChatHelper.chatData.ban_time.min;
				// A zero minimum from the chat data falls back to DefaultMute. The local mute
				// state and label change even when no listener is set.
				onMutePlayer(minTime == 0 ? DefaultMute : minTime);
			}

			_curretPrivateMuteState = true;
			_mutePlayerSubWindow.SetActive(false);
			_guiLocalized.translate("unblock", _mutePlayerText);
		}

		private void onMuteForeverClick() {
			if (onMutePlayer != null) {
				var maxTime = ChatHelper.chatData.ban_time.max;
				// Same as the timed mute, but it uses ban_time.max, with the same DefaultMute
				// fallback for zero.
				onMutePlayer(maxTime == 0 ? DefaultMute : maxTime);
			}

			_curretPrivateMuteState = true;
			_mutePlayerSubWindow.SetActive(false);
			_guiLocalized.translate("unblock", _mutePlayerText);
		}

		/// <summary>
		/// This flips the window's channel mute flag and label only when onMuteChannel is set and
		/// the current room has a toggle.
		/// </summary>
		private void onMuteChannelClick() {
			if (onMuteChannel != null) {
				onMuteChannel(_currentChannel);
				var room = _roomsMenu.FirstOrDefault(x => x.id == _currentChannel);
				if (room != null) {
					room.muteChannel(false);
					_curretChMuteState = !_curretChMuteState;
					_guiLocalized.translate(_curretChMuteState ? "unmute" : "mute", _muteChanelText);
				}
			}
		}

		public void onLeaveClick(bool isLeave) {
			// Shows or hides the confirmation. Leaving only happens through _leaveContinue.
			_leaveSubWindow.gameObject.SetActive(isLeave);
		}

		private void onLeaveClickContinue() {
			// The confirmation closes first, then listeners receive the current channel id.
			_leaveSubWindow.gameObject.SetActive(false);
			if (onLeaveChannel != null) {
				onLeaveChannel(_currentChannel);
			}
		}

		[ContextMenu("Show Requests")]
		public void showRequests() {
			_currentType = ChatType.Request;
			_chatGroup.alpha = 0;
			_chatGroup.blocksRaycasts = false;

			if (onRequestsTabShow != null) {
				onRequestsTabShow();
			}

			_chatFilterGeneral.gameObject.SetActive(true);
			_chatFilterRequests.gameObject.SetActive(false);
		}

		public void setRequestsMessage(List<Message> requests) {
			// The request group is revealed here, and the view is rebuilt with _currentType, which
			// showRequests set to Request.
			_requestGroup.alpha = 1;
			_requestGroup.blocksRaycasts = true;
			_requestView.SetupPoolItem(requests, _currentType, false);
		}

		[ContextMenu("Show General")]
		public void showGeneral() {
			_currentType = ChatType.General;
			_chatGroup.alpha = 1;
			_chatGroup.blocksRaycasts = true;
			_requestGroup.alpha = 0;
			_requestGroup.blocksRaycasts = false;
           

			_chatFilterGeneral.gameObject.SetActive(false);
			_chatFilterRequests.gameObject.SetActive(true);
        }
    
		/// <summary>
		/// Builds a string of length characters, each drawn from A–Z and 0–9. A length of 0 gives
		/// an empty string, and a negative length makes Enumerable.Repeat throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string RandomString(int length) {
			var random = new System.Random();
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			return new string(Enumerable.Repeat(chars, length)
			                            .Select(s => s[random.Next(s.Length)])
			                            .ToArray());
		}


    }
}
