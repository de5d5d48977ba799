/*
 * Connects the chat window to the chat model. showChat or showPrivateRoom opens the window,
 * activateChatView wires window, model, server, request-model and dispatcher events, and
 * chatShutdown unwires them, saves chat storage and raises onViewClosed. Each room-list update
 * gives every listed room a fresh LoadingStatus and rebuilds the room menu. Selecting a channel
 * moves the message subscription to that room and pages its history backwards, two chunks per
 * request. _currentRoomId and _currentRoomType are shared by most handlers and by the stat events
 * sent for user actions, so showChat must run before any channel handling.
 */
using Core;
using Data.GameObjects.Chat;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Game.Chat;
using Game.Stat;
using GameGUI.Notification;
using GameGUI.Windows;
using GameGUI.Windows.Chat;
using GameGUI.Windows.Clan;
using JetBrains.Annotations;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameGUI.Chat
{
    public class ChatPresenter
    {
        public event Action<ChatPresenter> onViewClosed;

        private const string LogTag = "ChatPresenter";
        /// <summary>
        /// Member names are sent verbatim via ToString as the "reason" field of stat events, so
        /// renaming a member changes the reported value.
        /// </summary>
        private enum ChatStatReasone
        {
            message_send, message_report, channel_mute, channel_unmute, user_block, user_unblock, channel_enter, channel_leave
        }
        /// <summary>
        /// Set only when a channel is selected; it gates clan-only request handling and decides
        /// which room-specific stat fields are added.
        /// </summary>
        private RoomType _currentRoomType = RoomType.none;
        /// <summary>
        /// Position of the most recently left room in the room list, or -1 if none was left; used
        /// to pick the room that takes its place as active channel.
        /// </summary>
        private int _lastIndex = -1;
        private readonly ILog _log;
        private readonly IChatModel _chatModel;
        private readonly IGUIManager _guiManager;
        private readonly IServer _server;
        private readonly IRequestHeroModel _requestModel;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly IServerTime _serverTime;
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        private ChatWindow _chatWindow;
        /// <summary>
        /// Keyed by room id; recreated by each showChat and null before it, which makes
        /// getHistoryChunk ignore channel changes until the chat is shown.
        /// </summary>
        private Dictionary<string, LoadingStatus> _loadingStatuses;
        private string _currentRoomId;
        /// <summary>
        /// Friend whose private room should become active on the next menu rebuild; emptied once
        /// that room appears in the list.
        /// </summary>
        private string _privateRoomUserId;
        /// <summary>
        /// Set on chat reconnect, passed to setAvailableRooms on the next menu rebuild, then reset.
        /// </summary>
        private bool _fromReboot;
        private bool _historyLoad;
        
        public ChatPresenter(ILog log, IChatModel chatModel, IGUIManager guiManager, IServer server, IRequestHeroModel requestModel, IEventDispatcher eventDispatcher, IServerTime serverTime)
        {
            _log = log;
            _chatModel = chatModel;
            _guiManager = guiManager;
            _server = server;
            _requestModel = requestModel;
            _eventDispatcher = eventDispatcher;
            _serverTime = serverTime;
        }

        /// <summary>
        /// If any listed room already has this friend, the chat opens at once; otherwise a private
        /// room is requested and the chat opens on the next rooms update. In both cases
        /// updAvailableRoomsMenu later selects the friend's room via _privateRoomUserId.
        /// </summary>
        public void showPrivateRoom(string userId)
        {
            _privateRoomUserId = userId;
            var roomIdList = _chatModel.getChatRooms();
            var private_room_exist = roomIdList.Select(roomId => _chatModel.getRoomInfoByKey(roomId)).Any(room => room.friendId == userId);
            if (private_room_exist)
            {
                showChat();
            }
            else
            {
                _chatModel.createPrivateRoom(userId);
                _chatModel.onRoomsUpdate += privateRoomCreated;
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself first so later room updates do not reopen the
        /// window. The channel_enter stat omits room-specific fields, because sendStatMessage
        /// treats that reason as room type none.
        /// </summary>
        private void privateRoomCreated(List<string> rooms)
        {
            _chatModel.onRoomsUpdate -= privateRoomCreated;
            showChat();
            sendStatMessage(_currentRoomId, ChatStatReasone.channel_enter);
        }

        /// <summary>
        /// Order matters: the window must exist before activateChatView subscribes to it, and
        /// _loadingStatuses must be created before updRoomHistoryStatus fills it.
        /// </summary>
        public void showChat()
        {            
            _chatWindow = _guiManager.loadWindow<ChatWindow>();
            _chatWindow.show();
            activateChatView();
            _loadingStatuses = new Dictionary<string, LoadingStatus>();
            updRoomHistoryStatus(_chatModel.getChatRooms());
        }
        
        private void activateChatView()
        {
            _chatModel.onRoomsUpdate += updRoomHistoryStatus;
            _chatModel.onReceiveEmptyHistory += receiveEmptyHistory;
            _server.onConnectionClose += serverConnectionClosed;
            _server.onConnected += serverConnected;
            _chatWindow.onRequestsTabShow += getClanRequests;
            _chatWindow.onChannelChange += getHistoryChunk;
            _chatWindow.onLeaveChannel += leaveChannel;
            _chatWindow.onMuteChannel += muteChannel;
            _chatWindow.onMutePlayer += mutePlayer;
            _chatWindow.onUnMutePlayer += unMutePlayer;
            _chatWindow.onMessagesStartReached += getPreviousHistoryChunk;
            _chatWindow.onSendMessage += sendMessage;
            _chatWindow.onDisableChat += chatShutdown;
            _chatWindow.onRequestClick += openRequestWindow;
            _chatWindow.onDonatorsClick += openDonatorsWindow;
            _chatWindow.onDonateHero += donateHero;
            _chatWindow.onMessageReport += reportMessage;
            _requestModel.onCooldownCardChange += checkCooldownReqest;
            _requestModel.onRequestCardChange += updateChatRequests;
            _eventDispatcher.addEventListener("request_refresh", requestUpdated);
            _eventDispatcher.addEventListener("request_added", requestUpdated);
            _eventDispatcher.addEventListener("chat_message_upd", messageUpdated);
            // An active chat server shows the loading indicator while rooms load; otherwise the
            // connection-trouble banner is shown until serverConnected hides it.
            if (_server.isServerActive(ServerType.Chat))
            {
                _chatWindow.setLoading(true, true);
            }
            else
            {
                _chatWindow.showChatTrouble(true);
            }

            // The global buffer flag reads "1" while the chat is open; chatShutdown resets it to
            // an empty string.
            var storage = TheGame.ioc.getClass<IGlobalBuffer>();
            storage.setDataOfType(GlobalBufferType.IsUserInChat, "1");
        }

        /// <summary>
        /// Reverses the subscriptions made in activateChatView and drops the message subscription
        /// of the current room. It then saves chat storage and raises onViewClosed last, so
        /// listeners see an already detached presenter.
        /// </summary>
        private void chatShutdown()
        {
            _chatWindow.onRequestsTabShow -= getClanRequests;
            _chatModel.onRoomsUpdate -= updRoomHistoryStatus;
            _chatModel.onReceiveEmptyHistory -= receiveEmptyHistory;
            _chatWindow.onLeaveChannel -= leaveChannel;
            _chatWindow.onMuteChannel -= muteChannel;
            _chatWindow.onMutePlayer -= mutePlayer;
            _chatWindow.onUnMutePlayer -= unMutePlayer;
            _chatModel.remove(_currentRoomId, chatMessagesReceived);
            _server.onConnectionClose -= serverConnectionClosed;
            _server.onConnected -= serverConnected;
            _chatWindow.onSendMessage -= sendMessage;
            _chatWindow.onChannelChange -= getHistoryChunk;
            _chatWindow.onMessagesStartReached -= getPreviousHistoryChunk;
            _chatWindow.onDisableChat -= chatShutdown;
            _chatWindow.onMessageReport -= reportMessage;
            _requestModel.onCooldownCardChange -= checkCooldownReqest;
            _requestModel.onRequestCardChange -= updateChatRequests;

            var storage = TheGame.ioc.getClass<IGlobalBuffer>();
            storage.setDataOfType(GlobalBufferType.IsUserInChat, string.Empty);

            _chatModel.saveStorage();
            _eventDispatcher.removeEventListener("request_refresh", requestUpdated);
            _eventDispatcher.removeEventListener("request_added", requestUpdated);
            _eventDispatcher.removeEventListener("chat_message_upd", messageUpdated);

            if (onViewClosed != null)
                onViewClosed(this);
        }

        private void getClanRequests()
        {
            var requests = _chatModel.getClanRequests();
            _chatWindow.setRequestsMessage(requests);
        }

        /// <summary>
        /// The report counter is increased before checkReportRights is asked, so the report just
        /// made counts toward the limit. When rights run out, the window updates its report
        /// control, and the report time is stored as server time.
        /// </summary>
        private void reportMessage(int chunk, int chunk_indent)
        {
            _chatModel.reportMesage(_currentRoomId, chunk, chunk_indent);

            _chatModel.remoteChatStorage.reportCount++;
            if (!_chatModel.checkReportRights())
                _chatWindow.updateReportMessage();
            _chatModel.remoteChatStorage.lastReportDate = _serverTime.nowTimestamp;

            sendStatMessage(_currentRoomId, ChatStatReasone.message_report, target_id: chunk_indent);
        }

        /// <summary>
        /// An empty room list closes the window. Otherwise each listed room gets a new
        /// LoadingStatus, replacing any existing one, so paging state restarts from scratch for all
        /// of them.
        /// </summary>
        private void updRoomHistoryStatus(List<string> roomsIdList)
        {
            if (roomsIdList.Count == 0)
            {
                _chatWindow.close();
                return;
            }

            foreach (var roomId in roomsIdList)
            {
                if (_loadingStatuses.ContainsKey(roomId))
                    _loadingStatuses[roomId] = new LoadingStatus();
                else
                    _loadingStatuses.Add(roomId, new LoadingStatus());
            }

            updAvailableRoomsMenu();
        }

		/// <summary>
		/// The index is captured before the model removes the room, so the menu can pick the room
		/// that moves into that position. Example: leaving index 2 of [clan, division, p1, p2]
		/// makes p2 active; leaving the last index falls back to the new last room.
		/// </summary>
		private void leaveChannel(string roomId)
		{
            _lastIndex = _chatModel.getChatRooms().IndexOf(roomId);
            _chatModel.leavePrivateRoom(roomId);
			sendStatMessage(_currentRoomId, ChatStatReasone.channel_leave);
		}

        /// <summary>
        /// The stat reason is read from the mute state after updateMuteRooms runs, so it reports
        /// the state the room is now in.
        /// </summary>
        private void muteChannel(string roomId)
        {
            _chatModel.remoteChatStorage.updateMuteRooms(roomId);
            sendStatMessage(roomId, _chatModel.remoteChatStorage.isRoomOnMute(roomId) ? ChatStatReasone.channel_mute : ChatStatReasone.channel_unmute);
        }

		private void mutePlayer(int duration)
		{
            _chatModel.banUser(_currentRoomId, duration);
            sendStatMessage(_currentRoomId, ChatStatReasone.user_block, block_duration: duration);
		}

		private void unMutePlayer()
		{
			_chatModel.unbanUser(_currentRoomId);
            sendStatMessage(_currentRoomId, ChatStatReasone.user_unblock);
		}
		
        /// <summary>
        /// Rebuilds the room menu. Room ids whose info resolves to null are dropped. If the saved
        /// last_channel is not among the rooms, a replacement is chosen: the first room when
        /// nothing was left, otherwise the room at _lastIndex, clamped to the last room. A pending
        /// private-room friend then overrides that choice. An empty room list does nothing here.
        /// </summary>
        private void updAvailableRoomsMenu()
        {
            if (_chatWindow == null)
                return;
            var roomsIdList = _chatModel.getChatRooms();
            if (roomsIdList.Count > 0)
            {
                var rooms = roomsIdList.Select(roomId => _chatModel.getRoomInfoByKey(roomId)).Where(roomInfo => roomInfo != null).ToList();
                var storage = _chatModel.remoteChatStorage;
                if  (rooms.All(x => x.id != _chatModel.remoteChatStorage.last_channel))
				{
					if (_lastIndex == -1)
					{
                        storage.last_channel = rooms.First().id;
					}
					else
					{
                        storage.last_channel = _lastIndex >= rooms.Count ? rooms.Last().id : rooms[_lastIndex].id;
					}
				}
                // Holds room info, not an id: the info of the channel that is about to become
                // active.
                var CurrentChanId = rooms.FirstOrDefault(x => x.id == _chatModel.remoteChatStorage.last_channel);

                if (!string.IsNullOrEmpty(_privateRoomUserId))
                {
                    var roomInfo = rooms.FirstOrDefault(x => x.friendId == _privateRoomUserId);

                    if (roomInfo != null)
                    {
                        storage.last_channel = roomInfo.id;
                        _privateRoomUserId = string.Empty;

                        CurrentChanId = roomInfo;
                    }
                }

                // For a private channel, the friend's user data is requested from the users
                // library with no callback.
                if(CurrentChanId != null && CurrentChanId.type == RoomType.@private)
                {
                    TheGame.ioc.getClass<IUsersLibrary>().getUsers(new[] { CurrentChanId.friendId }, null);                    
                }
                //привести активный на последний открытый чат
                _chatWindow.setAvailableRooms(rooms, storage.last_channel, _fromReboot);
                _chatModel.remoteChatStorage = storage;

				_fromReboot = false;
			}
        }

        /// <summary>
        /// Handler for window channel changes. It moves the message subscription from the previous
        /// room to the new one and stores the room as last_channel. If the room has no
        /// LoadingStatus it returns after subscribing, without loading history. Otherwise it resets
        /// paging and requests the newest page.
        /// </summary>
        private void getHistoryChunk(string roomId, RoomType type)
        {
            if (_loadingStatuses == null)
                return;

            var oldRoomId = _currentRoomId;
            if (!string.IsNullOrEmpty(oldRoomId))
                _chatModel.remove(oldRoomId, chatMessagesReceived);

            _currentRoomId = roomId;
            _currentRoomType = type;
            _historyLoad = false;
            
            var currentChatStorage = _chatModel.remoteChatStorage;
            currentChatStorage.last_channel = _currentRoomId;
            _chatModel.subscribe(_currentRoomId, chatMessagesReceived);

            if (!_loadingStatuses.ContainsKey(_currentRoomId))
                return;

            // Clan rooms also refresh the request button state, the open-request count (as
            // initial) and the request cooldown lock.
            if (_currentRoomType == RoomType.clan)
            {
                _chatWindow.setRequestStatus(_requestModel.avalibleRequest());
                updateChatRequestsWithInitial(true);
                checkCooldownReqest();
            }

            // loadedChunk -1 marks the room as fresh, so the next page request starts from the
            // model's last chunk.
            _loadingStatuses[_currentRoomId].historyPending = false;
            _loadingStatuses[_currentRoomId].loadedChunk = -1;
            // Removing before adding keeps exactly one subscription and re-arms paging after
            // reaching chunk 1 detached the handler.
            _chatWindow.onMessagesStartReached -= getPreviousHistoryChunk;
            _chatWindow.onMessagesStartReached += getPreviousHistoryChunk;

            _chatModel.clearNotifOnRoom(roomId);
            
            getPreviousHistoryChunk();
        }

        /// <summary>
        /// Pages history backwards through numbered chunks; chunk 1 is the oldest, and reaching it
        /// ends paging until a channel is selected again.
        /// </summary>
        private void getPreviousHistoryChunk()
        {
            if (string.IsNullOrEmpty(_currentRoomId) || !_loadingStatuses.ContainsKey(_currentRoomId))
                return;

            var currentOne = _loadingStatuses[_currentRoomId];
            // While a request is in flight, scrolling to the top only hides the loader;
            // chatMessagesReceived clears the flag on the first delivery for the room.
            if (currentOne.historyPending)
            {
                _chatWindow.setLoading(false, false);
                _log.Log(LogTag, "history already loading");
                return;
            }

            if (currentOne.loadedChunk == 1)
            { 
                _chatWindow.setLoading(false, false);
                _log.Log(LogTag, "all history already loaded");
                // Unsubscribing stops further paging requests until a channel is selected again,
                // which subscribes the handler anew.
                _chatWindow.onMessagesStartReached -= getPreviousHistoryChunk;
                return;
            }

            // Example with lastChunk 5: the first call requests 5 and 4 (loadedChunk 4), the next
            // requests 3 and 2, the next only 1, and the call after that stops paging.
            if (currentOne.loadedChunk == -1)
            {
                currentOne.loadedChunk = _chatModel.lastChunk(_currentRoomId);
            }
            else if (currentOne.loadedChunk > 1)
            {
                currentOne.loadedChunk -= 1;
            }

            // A last chunk of 0 or less leaves loadedChunk unchanged at that value, so every later
            // call logs this error until the channel is selected again.
            if (currentOne.loadedChunk < 1)
            {
                _log.LogError(LogTag, "chunk id cannot be less than 1");
                return;
            }

            currentOne.historyPending = true;
            _historyLoad = true;
            _chatWindow.setLoading(true, true);

            _chatModel.getHistory(_currentRoomId, currentOne.loadedChunk);
			// Each page requests a second, older chunk so one scroll loads two chunks; loadedChunk
			// ends on the older one.
			if (currentOne.loadedChunk > 1) {
				currentOne.loadedChunk -= 1;
				_chatModel.getHistory(_currentRoomId, currentOne.loadedChunk);
			}
        }

        private void sendMessage(string message)
        {
            _chatModel.sendMessage(_currentRoomId, message);            
            // The stat records the message length in characters.
            sendStatMessage(_currentRoomId, ChatStatReasone.message_send, message_length: message.Length);
        }

        /// <summary>
        /// Callback registered per room through _chatModel.subscribe; deliveries are ignored when
        /// no current room or loading status exists.
        /// </summary>
        private void chatMessagesReceived(List<Message> messages, int index)
        {   
            if(string.IsNullOrEmpty(_currentRoomId) || !_loadingStatuses.ContainsKey(_currentRoomId))
                return;

            _loadingStatuses[_currentRoomId].historyPending = false;
            _chatWindow.addMessages(messages, index, calculateSkipItems(messages));
        }

        /// <summary>
        /// Sorts the received list in place, newest first, so the window also gets that order. It
        /// returns the position of the room's last-seen message, matched on chunk and chunk_ident,
        /// or -1 when the room has no last-seen entry or the message is not in this batch. Example:
        /// dates t3, t1, t2 sort to t3, t2, t1; a last-seen t2 gives 1.
        /// </summary>
        private int calculateSkipItems(List<Message> messages)
        {
            messages.Sort((x, y) => y.dateTime.CompareTo(x.dateTime));

            if (!ChatHelper.lastSeenMessages.ContainsKey(_currentRoomId))
                return -1;

            var lastSeenMessage = ChatHelper.lastSeenMessages[_currentRoomId];
            var index = 0;
            foreach (var message in messages)
            {
                if (message.chunk == lastSeenMessage.chunk && message.chunk_ident == lastSeenMessage.chunk_ident)
                    return index;

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Only chat-server events count. On reconnect the old subscription is dropped and the
        /// rooms are rebuilt with _fromReboot set. This resets all loading statuses and the room
        /// menu.
        /// </summary>
        private void serverConnected(ServerType serverType)
        {
            if (serverType == ServerType.Chat)
            {
                _chatWindow.showChatTrouble(false);
                _chatModel.remove(_currentRoomId, chatMessagesReceived);
                _fromReboot = true;
                updRoomHistoryStatus(_chatModel.getChatRooms());
            }
        }

        /// <summary>
        /// On losing the chat server, the trouble banner is shown and the current room's message
        /// subscription is dropped; the loading statuses are kept until reconnect.
        /// </summary>
        private void serverConnectionClosed(ServerType serverType)
        {
            if (serverType == ServerType.Chat)
            {
                _chatWindow.showChatTrouble(true);
                _chatModel.remove(_currentRoomId, chatMessagesReceived);
            }
        }

        private void receiveEmptyHistory()
        {
            _chatWindow.showChatEmpty();
        }

        private void openRequestWindow()
        {
            var components = IoCHelper.instantiate<RequestHeroPresenter>();
            components.showRequestWindow();
        }

        private void openDonatorsWindow(string requestId)
        {
            var components = IoCHelper.instantiate<RequestHeroPresenter>();
            components.showDonatorWindow(requestId, false);
        }

        private void donateHero(string request_id, Action<RecompenseHelper> onDone)
        {
            _requestModel.donateHero(request_id, onDone);
        }

        /// <summary>
        /// Reads the remaining seconds of the "clan_hero_exp" clan cooldown, or passes -1 when the
        /// player state has no such entry.
        /// </summary>
        private void checkCooldownReqest()
        {
            var remainingSec = -1L;
            if (_playerState.instance.state.clan.cooldowns.ContainsKey("clan_hero_exp"))
            {
                remainingSec = _playerState.instance.state.clan.cooldowns["clan_hero_exp"];
            }
            _chatWindow.lockBtnOnCooldown(remainingSec);
        }

        private void updateChatRequests()
        {
            if(_currentRoomType == RoomType.clan)
                updateChatRequestsWithInitial(false);
        }

        /// <summary>
        /// isInitial is true when a clan channel is selected and false when the request model
        /// reports a change; only requests with open status are counted.
        /// </summary>
        private void updateChatRequestsWithInitial(bool isInitial)
        {
            if (_currentRoomType == RoomType.clan)
            {
                var requests = _requestModel.getClanHeroRequests();
                _chatWindow.updateRequestsCount(requests.FindAll(request => request.requestInfo.status == RequestStatus.open).Count, isInitial);
            }
        }

        /// <summary>
        /// Dispatcher payloads for request events are cast to RequestMessage and shown only while a
        /// clan channel is active.
        /// </summary>
        private void requestUpdated(object obj)
        {
            if (_currentRoomType == RoomType.clan)
            {
                var request = (RequestMessage)obj;
                _chatWindow.updateRequest(request);
            }
        }

        /// <summary>
        /// Message updates for rooms other than the current one are ignored.
        /// </summary>
        private void messageUpdated(object obj)
        {
            var msg = (Message)obj;
            if (_currentRoomId == msg.room_id)
            {
                _chatWindow.updateMessage(msg);
            }
        }

        /// <summary>
        /// Builds one chat_flow stat event: the reason name, the current room type as "channel",
        /// one room-specific field, and one reason-specific number. The room-specific field is
        /// always taken from the current room.
        /// </summary>
        private void sendStatMessage(string roomId, ChatStatReasone reasone, int message_length = 0, int target_id = 0, int block_duration = 0)
        {
            var stateEvent = new StatEvent(StatEventType.chat_flow, new List<EventField>());
            stateEvent.customFields.Add(new EventField("reason", EventFieldType.td, reasone.ToString()));
            stateEvent.customFields.Add(new EventField("channel", EventFieldType.td16, _currentRoomType.ToString()));
            // channel_enter is mapped to none so that entering a room adds no division or friend
            // field.
            switch (reasone == ChatStatReasone.channel_enter ? RoomType.none : _currentRoomType)
            {
                case RoomType.division:
                    // Uses the text after the first colon of the room id, or the whole id when
                    // there is none; "division:42" yields "42".
                    stateEvent.customFields.Add(new EventField("division_id", EventFieldType.s, _currentRoomId.Contains(":") ? _currentRoomId.Substring(_currentRoomId.IndexOf(':') + 1) : _currentRoomId));
                    break;
                case RoomType.@private:
                    var roomInfo = _chatModel.getRoomInfoByKey(_currentRoomId);
                    stateEvent.customFields.Add(new EventField("target_id", EventFieldType.s, roomInfo.friendId));
                    break;
            }

            // Only message_send, message_report and user_block add a numeric field; the other
            // reasons send only the common fields.
            switch (reasone)
            {
                case ChatStatReasone.message_send:
                    stateEvent.customFields.Add(new EventField("message_length", EventFieldType.ui32, message_length));
                    break;
                case ChatStatReasone.message_report:
                    stateEvent.customFields.Add(new EventField("target_id", EventFieldType.ui32, target_id));
                    break;
                case ChatStatReasone.user_block:
                    stateEvent.customFields.Add(new EventField("block_duration", EventFieldType.ui32, block_duration));
                    break;
                case ChatStatReasone.channel_enter:
                case ChatStatReasone.channel_leave:
                default:
                    break;
            }

            TheGame.ioc.getClass<IStat>().sendEvent(stateEvent, StatFieldsName.FieldGroups.chat);
        }
    }
}
