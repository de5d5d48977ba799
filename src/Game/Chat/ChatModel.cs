/*
 * Keeps the client-side view of chat rooms in step with the server and hands room messages to
 * per-room callbacks. Server events for meta, chat, new_message, history and change_message are
 * merged into one shared GOChat. Each message is enriched by SetMessage before it reaches the
 * subscribers registered through subscribe. Moderation results from change_message are kept in
 * _changedMessages and applied to messages converted later. Per-player data such as report counts,
 * muted rooms, viewed rooms and empty rooms lives in a RemoteChatStorage that is loaded lazily
 * from local storage and written by saveStorage.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Chat;
using Data.Server;
using Data.Server.Chat;
using Game.Auxiliary;
using GameGUI.Windows.Chat;
using Server;
using Platform;
using GameGUI.Windows.Clan;
using GameGUI.Windows.Profile;


namespace Game.Chat
{
    public class ChatModel : ServerModel, IChatModel
    {
        private const string LogTag = "ChatModel";
        private const int LeftMessageShow = 60;
        /// <summary>
        /// Local storage key under which the RemoteChatStorage is loaded and saved.
        /// </summary>
        private const string RemoteChatDataFile = "storage_chat";
        private const int RemoteClearAfter = 24;

        public event Action onReceiveEmptyHistory;
        public event Action<List<string>> onRoomsUpdate;
        public event Action onCreateRoomSuccess;

        public RemoteChatStorage remoteChatStorage 
        { 
            get 
            {
                // The storage is loaded on first access; if nothing was saved yet, a fresh empty
                // one is used instead.
                if (_remoteChatStorage == null) 
                {
                    _remoteChatStorage = _gameModel.instance.localLoad<RemoteChatStorage>(RemoteChatDataFile);
                    if (_remoteChatStorage == null)
                    {
                        _remoteChatStorage = new RemoteChatStorage();
                    }
                }
                return _remoteChatStorage; 
            }

            set 
            {
                _remoteChatStorage = value; 
            }
        }

        private RemoteChatStorage _remoteChatStorage;
        private readonly ILog _log;
        private readonly IServerTime _serverTime;
        private readonly IPlatformStuff _platform;
        private readonly LazyInjection<IProfileModel> _profileModel = new LazyInjection<IProfileModel>();
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        private readonly LazyInjection<IRequestHeroModel> _requestHeroModel = new LazyInjection<IRequestHeroModel>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        private readonly LazyInjection<IGameModel> _gameModel = new LazyInjection<IGameModel>();

        private readonly GOChat _chat = new GOChat();
        public GOChat chat
        {
            get { return _chat; }
        }

        /// <summary>
        /// Callbacks per room id. A room's key exists only while it has at least one callback, so
        /// an empty dictionary means no room is being listened to.
        /// </summary>
        private readonly Dictionary<string, List<Action<List<Message>, int>>> _subscribers = new Dictionary<string, List<Action<List<Message>, int>>>();
        /// <summary>
        /// Moderation updates from change_message, matched in SetMessage by chunk_ident, chunk and
        /// room_id.
        /// </summary>
        private List<Message> _changedMessages = new List<Message>();
        private bool isFirstStart = true;
        /// <summary>
        /// Ids of private-chat partners already announced this session, so a partner is queued for
        /// a notification only once until the entry is removed.
        /// </summary>
        private List<long> _sessionNotifs = new List<long>();

        public ChatModel(ILog log, Server.IServer server, IServerTime serverTime, IPlatformStuff platform) : base(log, server, true)
        {
            _log = log;
            _serverTime = serverTime;
            _platform = platform;
        }

        public void saveStorage() 
        {
            _gameModel.instance.localSave(_remoteChatStorage, RemoteChatDataFile);
        }

        /// <summary>
        /// Returns the chunk of the newest loaded message, or the room's last_history_chunk when no
        /// messages are loaded; returns -1 for an unknown room.
        /// </summary>
        public int lastChunk(string room_id)
        {
            if (_chat != null && _chat.rooms != null && _chat.rooms.ContainsKey(room_id))
            {
                var room = _chat.rooms[room_id];
                if (room.message != null && room.message.Count > 0)
                {
                    return room.message[room.message.Count - 1].chunk;
                }
                return room.last_history_chunk;
            }

            _log.LogErrorFormat(LogTag, "uknown chat room '{0}' when trying to get last chunk", room_id);
            return -1;
        }

        public void sendMessage(string room_id, string message)
        {
            // Null, empty or whitespace-only text is dropped without contacting the server.
            if(string.IsNullOrEmpty(message) || message.Trim().Length == 0)
            {
                return;
            }
            server.sendMessage(new SMSendMessage(room_id, message));
        }

        public void getHistory(string room_id, int chunk_id)
        {
            server.sendMessage(new SMGetHistory(room_id, chunk_id));
        }

        public void createPrivateRoom(string userId)
        {
            server.sendMessage(new SMCreatePrivateRoom(userId));
        }

        public void leavePrivateRoom(string roomId)
        {
            server.sendMessage(new SMLeavePrivateRoom(roomId));
            // The room's notification is cleared right away, without waiting for the server's
            // reply.
            _eventDispatcher.instance.executeEventImmediately( 
                "delete_message_notif_gui",
                roomId);
        }

        public void reportMesage(string roomId, int chunk, int chunk_ident)
        {
            server.sendMessage(new SMReportMessage(roomId, chunk, chunk_ident));
        }

        public void banUser(string roomId, int duration)
        {
            // The partner id is the first room member other than the player, or 0 if there is
            // none.
            int friendId = getFriendId(roomId);
            server.sendMessage(new SMBanUser(roomId, friendId, duration));
        }

        public void unbanUser(string roomId)
        {
            int friendId = getFriendId(roomId);
            server.sendMessage(new SMUnbanUserWithRoomID(roomId, friendId));
        }

        public void unbanUserById(int userId)
        {
            // Uses the room-based unban when a private room with this user is loaded, otherwise
            // the unban by user id alone.
            RoomInfo room = getRoomInfoByUserID(userId);
            if (room != null)
            {
                server.sendMessage(new SMUnbanUserWithRoomID(room.id, userId));
            }
            else 
            {
                server.sendMessage(new SMUnbanUser(userId));
            }
            
        }

        public RoomInfo getRoomInfoByUserID(int userId)
        {
            foreach (var room in _chat.rooms)
            {
                RoomInfo roomInfo = getRoomInfoByKey(room.Key);
                // friendId is a string, so the numeric id is compared in its string form.
                if (roomInfo != null && roomInfo.friendId == userId.ToString())
                {
                    return roomInfo;
                }
            }
            return null;
        }

        public bool checkReportRights()
        {
            // A stored date of 0 means no report has been made yet, so the count is not touched.
            if (remoteChatStorage.lastReportDate != 0)
            {
                DateTime nowDate = _serverTime.nowTimestamp.unixTimeStampToDateTime();
                DateTime lastDate = remoteChatStorage.lastReportDate.unixTimeStampToDateTime();
                // A change of calendar day, month or year resets the count to 1. For example, with
                // a limit of 3 and a count of 3 from yesterday, the count becomes 1 and reporting
                // is allowed.
                if (nowDate.Day != lastDate.Day 
                    || nowDate.Month != lastDate.Month
                    || nowDate.Year != lastDate.Year)
                {
                    remoteChatStorage.reportCount = 1;
                }
            }
            return remoteChatStorage.reportCount <= ChatHelper.chatData.limit_order;
        }

        public void subscribe(string room_id, Action<List<Message>, int> onMessages)
        {
            List<Action<List<Message>, int>> callbacks = null;
            // The same callback can be added more than once; each copy is invoked on every update.
            if(!_subscribers.TryGetValue(room_id, out callbacks))
            {
                callbacks = new List<Action<List<Message>, int>>();
                _subscribers.Add(room_id, callbacks);
            }

            callbacks.Add(onMessages);
        }

        public void remove(string room_id, Action<List<Message>, int> onMessages)
        {
            List<Action<List<Message>, int>> callbacks = null;

            if(!_subscribers.TryGetValue(room_id, out callbacks))
            {
                return;
            }
            callbacks.Remove(onMessages);
            // The key is dropped with its last callback, which keeps the Count == 0 checks in the
            // handlers accurate.
            if(callbacks.Count == 0)
            {
                _subscribers.Remove(room_id);
            }
        }

        [ServerMessageHandler("meta")]
        public void mergeChatMeta(Dictionary<string, object> serverEvent)
        {
            var m = ObjectUtils.firstByPath<object>(serverEvent, "meta") as Dictionary<string, object>;
            if (m == null)
            {
                _log.LogError(LogTag, "empty rooms meta");
                return;
            }
            // Snapshot of the rooms before the merge, used below to find rooms that the merge
            // removed.
            GOChat tmpChat = new GOChat() { rooms = new Dictionary<string, ChatRoom>() };
            string division = string.Empty;
            if (_chat != null && _chat.rooms != null)
            {
                foreach (var room in _chat.rooms)
                {
                    tmpChat.rooms.Add(room.Key, room.Value);
                    // If several division rooms exist, the last one found is remembered.
                    if (room.Value.type == RoomType.division)
                    {
                        division = room.Key;
                    }
                }
            }

            _chat.mergeObject(m);
            if (_chat != null && _chat.rooms != null)
            {
                int divisionCount = 0;
                foreach (var room in _chat.rooms)
                {
                    if (room.Value.type == RoomType.division)
                    {
                        divisionCount++;
                    }
                }
                // When the merge leaves more than one division room, the division room known
                // before the merge is removed, so the newer one takes its place.
                if (divisionCount > 1 && !string.IsNullOrEmpty(division))
                {
                    _chat.rooms.Remove(division);
                }
            }

            if (onRoomsUpdate != null)
            {
                onRoomsUpdate(_chat.rooms.Keys.ToList<string>());
            }

            // Notifications are cleared for viewed rooms that are no longer in the chat.
            var viewedRooms = remoteChatStorage.viewedRooms.keys();
            foreach (var room_id in viewedRooms)
            {
                if (!_chat.rooms.ContainsKey(room_id))
                {
                    _eventDispatcher.instance.executeEventImmediately( 
                        "delete_message_notif_gui",
                        room_id);
                }
            }

            // Notifications are also cleared for rooms that existed before this merge but are gone
            // after it.
            foreach (var room_id in tmpChat.rooms.Keys)
            {
                if (!_chat.rooms.ContainsKey(room_id))
                {
                    _eventDispatcher.instance.executeEventImmediately( 
                        "delete_message_notif_gui",
                        room_id);
                }
            }

            _eventDispatcher.instance.executeEvent( "change_chatRooms_visible", _chat != null && _chat.rooms.Count > 0);
        }

        public List<string> getChatRooms()
        {
            List<string> rooms = new List<string>();
            if (_chat != null && _chat.rooms != null)
            {
                // Rooms are ordered by room type first, then by creation time within each type.
                Dictionary<string, ChatRoom> sortedRooms = _chat.rooms
                    .OrderBy(c => c.Value.type)
                    .ThenBy(c => c.Value.created_at)
                    .ToDictionary(c => c.Key, c => c.Value);
                rooms.AddRange(sortedRooms.Select(room => room.Key));
            }
            return rooms;
        }

        public bool isAnyRooms()
        {
            if (_chat == null || _chat.rooms == null)
            {
                return false;
            }
            return _chat.rooms.Any();
        }

        public RoomInfo getRoomInfoByKey(string id)
        {
            if (_chat.rooms == null || !_chat.rooms.ContainsKey(id))
            {
                return null;
            }
            var room = _chat.rooms[id];

            var friendId = "";
            if (room.members != null && room.members.Count > 0)
            {
                // The partner is the first member whose id differs from the player's.
                friendId = room.members.First(x => x != _playerState.instance.id);
            }

            // True when the partner has a ban entry in this room.
            var noblocked = room.bans != null && room.bans.ContainsKey(friendId);
            var isMute = remoteChatStorage.isRoomOnMute(id);

            return new RoomInfo()
            {
                id = id,
                type = room.type,
                friendId = friendId,
                isIgnore = isMute,
                isFriendLock = noblocked,
                banInfo = getBanInfo(id)
            };
        }

        public BanInfo getBanInfo(string roomId)
        {
            // The indexer requires roomId to be a loaded room; the result is the player's own ban
            // entry, or null.
            ChatRoom room = _chat.rooms[roomId];
            
            string userId = _playerState.instance.id;
            if (room.bans != null && room.bans.ContainsKey(userId))
            {
                return room.bans[userId];
            }

            return null;
        }

        public List<Message> getClanRequests()
        {
            List<Message> messages = new List<Message>();
            if (_playerState.instance.state.clan != null)
            {
                Dictionary<string, Data.GameObjects.Clan.GOClanRequestInfo> requests = _playerState.instance.state.clan.requests;
                if (requests != null)
                {
                    // Only open clan_join requests are turned into messages.
                    IEnumerable<KeyValuePair<string, Data.GameObjects.Clan.GOClanRequestInfo>> requestsToClan = requests
                        .Where(x => x.Value.type == Data.GameObjects.Clan.RequestType.clan_join && x.Value.status == Data.GameObjects.Clan.RequestStatus.open);
                    if (requestsToClan != null)
                    {
                        foreach (var request in requestsToClan)
                        {
                            // Builds a synthetic message for each request. Its type "request" maps
                            // to MessageType.request in SetMessage, and the room is the first room
                            // whose key contains "clan".
                            Message mess = new Message()
                            {
                                message = "request_id:" + request.Key,
                                messageType = MessageType.request,
                                type = "request",
                                user_id = request.Value.user_id,
                                chunk_ident = 0,
                                chunk = 0,
                                status = Status.sent,
                                room_id = _chat.rooms.Where(x => x.Key.Contains("clan")).FirstOrDefault().Key,
                                date = request.Value.created_at
                            };
                            Message message = SetMessage(mess);
                            messages.Add(message);
                        }
                    }
                }
            }
            return messages;
        }

        /// <summary>
        /// Forgets the partner of a private room, so the next message from them raises a
        /// notification again.
        /// </summary>
        public void clearNotifOnRoom(string roomID)
        {
            RoomInfo roomInfo = getRoomInfoByKey(roomID);
            if (roomInfo.type == RoomType.@private)
            {
                var friendID = long.Parse(roomInfo.friendId);
                _sessionNotifs.Remove(friendID);
            }
        }

        [ServerMessageHandler("chat")]
        [ServerMessageHandler("new_message")]
        public void searchMessages(Dictionary<string, object> serverEvent)
        {
            // The event is merged into the shared state first. It is then parsed again on its own,
            // so only the rooms in this update are handled below.
            _chat.mergeObject(serverEvent);
            GOChat tmpChat = MergeObjectUtility.asObject<GOChat>(serverEvent);
            if (tmpChat == null || tmpChat.rooms == null)
            {
                _log.LogError(LogTag, "empty update");
                return;
            }
            // Notifications are raised before the subscriber check, so they go out even when no
            // room is being listened to.
            tryNotificationGUI(tmpChat.rooms);
            if(_subscribers.Count == 0)
            {
                return;
            }
            foreach(var room in tmpChat.rooms)
            {
                List<Action<List<Message>, int>> callbacks = null;
                // Live messages pass through SetMessage with isNew true. Messages whose type
                // resolves to none are filtered out, and callbacks receive 1 to mark new messages.
                var messages = room.Value.message.ConvertAll(toMessage);
                if(!_subscribers.TryGetValue(room.Key, out callbacks))
                {
                    continue;
                }
                messages = messages.FindAll(x => x.messageType != MessageType.none);
                foreach(var cb in callbacks)
                {
                    cb(messages, 1);
                }
            }
        }

        [ServerMessageHandler("change_message")]
        public void reportMessages(Dictionary<string, object> serverEvent)
        {
            Message mess = new Message();
            // The new status and text come from "parameters"; the message's position (room, chunk,
            // chunk_ident) comes from "req".
            mess = MergeObjectUtility.asObject<Message>(serverEvent["parameters"] as Dictionary<string, object>);
            ReqRoom req = new ReqRoom();
            req = MergeObjectUtility.asObject<ReqRoom>(serverEvent["req"] as Dictionary<string, object>);
            mess.chunk_ident = req.chunk_ident;
            mess.chunk = req.chunk;
            mess.room_id = req.room_id;
            // Stored so that SetMessage applies this status to the same message if it is converted
            // again.
            _changedMessages.Add(mess);
            _eventDispatcher.instance.executeEventImmediately("chat_message_upd", mess);
        }

        [ServerMessageHandler("history")]
        public void searchMessagesHistory(Dictionary<string, object> serverEvent)
        {
            // The event is merged into the shared state even when nobody is subscribed.
            _chat.mergeObject(serverEvent);
            if(_subscribers.Count == 0)
            {
                return;
            }
            GOChat tmpChat = MergeObjectUtility.asObject<GOChat>(serverEvent);
            if (tmpChat == null || tmpChat.rooms == null)
            {
                _log.LogError(LogTag,"empty update");
                return;
            }
            foreach(var room in tmpChat.rooms)
            {
                List<Action<List<Message>, int>> callbacks = null;
                if(!_subscribers.TryGetValue(room.Key, out callbacks))
                {
                    continue;
                }
                if(room.Value.history == null)
                {
                    continue;
                }
                bool isEmpty = true;
                // Each non-empty history chunk is delivered as its own batch with -1, which marks
                // older history.
                foreach(var m in room.Value.history)
                {
                    if(m == null || m.Count == 0)
                    {
                        continue;
                    }

                    // Clearing here means moderation updates collected so far are not applied to
                    // history messages.
                    _changedMessages.Clear();

                    var messages = m.ConvertAll(toMessageDict);
                    foreach(var cb in callbacks)
                    {
                        cb(messages, -1);
                    }
                    isEmpty = false;
                }
                // When a room reports last_history_chunk 1 and no history messages arrived, it is
                // marked as empty in storage and onReceiveEmptyHistory is raised.
                if (_chat.rooms[room.Key].last_history_chunk == 1 && isEmpty && onReceiveEmptyHistory != null)
                {
                    _remoteChatStorage.updateEmptyRooms(room.Key);
                    onReceiveEmptyHistory();
                }
            }
        }

        private Message toMessageDict(Object obj)
        {
            // History entries arrive as raw dictionaries, so they are converted before enrichment
            // and are never marked as new.
            Message mess = MergeObjectUtility.asObject<Message>(obj as Dictionary<string, object>);
            return SetMessage(mess, false);
        }

        private Message toMessage(Object obj)
        {
            Message mess = obj as Message;
            return SetMessage(mess, true);
        }

        /// <summary>
        /// Sets the derived fields of a message: server and client times, its own-new label,
        /// display type, moderation status, ban flag, service data, report right and localized
        /// short time.
        /// </summary>
        private Message SetMessage(Message message, bool isNew = false)
        {
            message.serverDateTime = Common.Utils.unixTimeStampToDateTime(message.date);
            message.dateTime = _serverTime.convertServerToClientTime(message.date);
            // The own-new label is set only for the player's own messages that arrive live.
            message.isMyNewLabel = _playerState.instance.playerId == message.user_id && isNew;

            // Type mapping: null and "text" become plain messages, "service" becomes a service
            // message, and any other value becomes a request.
            switch(message.type)
            {
                case null:
                    message.messageType = MessageType.message;
                break;
                case "text":
                    message.messageType = MessageType.message;
                break;
                case "service":
                    message.messageType = MessageType.service;
                break;
                default:
                    message.messageType = MessageType.request;
                break;
            }

            var status = _changedMessages.FirstOrDefault(x => x.chunk_ident == message.chunk_ident
                    && x.chunk == message.chunk 
                    && x.room_id == message.room_id);

            // message.room_id must name a loaded room, because it is read with the indexer.
            var currentRoom = _chat.rooms[message.room_id];
            message.isWriterBanned = currentRoom.bans != null && currentRoom.bans.ContainsKey(message.user_id.ToString());

            if (status != null)
            {
                message.status = status.status;
                // Moderated text replaces the original only when the status is moderated and the
                // replacement is not empty.
                if (!string.IsNullOrEmpty(status.message) && status.status == Status.moderated)
                {
                    message.message = status.message;
                }
            }

            if (message.messageType == MessageType.service)
            {
                // Service messages get parsed data, and are flagged as private when they belong to
                // a private room.
                message.serviceMessage = ChatHelper.getServiceMessage(message.message);
                var roomInfo = getRoomInfoByKey(message.room_id);
                message.serviceMessage.isPrivate = roomInfo.type == RoomType.@private;
            }

            // The report right is checked once per message, which can also reset the daily count.
            message.canReport = checkReportRights();

            _requestHeroModel.instance.checkRequestMessage(message, message, isNew);

            // The localized month string is used as a format template that takes the day number.
            // For example, a template such as "{0} Mar" with day 5 and time 14:30 gives "5 Mar
            // 14:30".
            string day = string.Format(_localization.instance.localizedOrKey(message.dateTime.getKeyMonthName()), message.dateTime.Day);
            message.shortMonthTime = string.Format("{0} {1}", day, message.dateTime.ToString("HH:mm"));

            return message;
        }

        private int getFriendId(string roomId)
        {
            int id = 0;
            // The partner is the first member other than the player; if there is none, the id
            // stays 0.
            string friendId = _chat.rooms[roomId].members.FirstOrDefault(x => x != _playerState.instance.id);
            if (!string.IsNullOrEmpty(friendId))
            {
                id = int.Parse(friendId);
            }
            return id;
        }

        private string profanityUpdateMessage(string message)
        {
            return Data.ProfanityFilter.Instance(_platform.getCurrentLocale()).UpdateProfanityString(message);
        }

        private void tryNotificationGUI(Dictionary<string, ChatRoom> rooms)
        {
            // privates collects partner ids for private rooms; others collects every room in the
            // update that has no subscriber.
            List<long> privates = new List<long>();
            List<string> others = new List<string>();
            foreach (var room in rooms)
            {
                List<Message> currentMessage = room.Value.message;
                if (_chat.rooms.ContainsKey(room.Key))
                {
                    if (_chat.rooms[room.Key].type == RoomType.@private && currentMessage != null)
                    {
                        var privateNotif = getNewPrivateNotif(room.Key, currentMessage.Select(x => x.user_id));
                        if (privateNotif != 0)
                        {
                            privates.Add(privateNotif);
                        }
                    }
                }
                if (!_subscribers.ContainsKey(room.Key))
                {
                    others.Add(room.Key);
                }
            }
            // Both events are sent on every update, even when the lists are empty.
            _eventDispatcher.instance.executeEvent("new_message_notif_gui", others);
            _eventDispatcher.instance.executeEventImmediately("new_message_notif_queue", privates);
        }

        private long getNewPrivateNotif(string roomID, IEnumerable<long> members)
        {
            long result = 0;
            long frienId = 0;
            // The partner is the first sender whose id is not the player's; 0 means only the
            // player wrote.
            frienId = members.FirstOrDefault(x => x != _playerState.instance.playerId);
            if (frienId != 0)
            {
                // With no subscriber on the room, the partner is queued once per session. While
                // the room has a subscriber, the partner is removed from the session list, so a
                // later message will notify again.
                if (!_subscribers.ContainsKey(roomID))
                {
                    if (_sessionNotifs.All(x => x != frienId))
                    {
                        result = frienId;
                        _sessionNotifs.Add(frienId);
                    }
                }
                else
                {
                    _sessionNotifs.Remove(frienId);
                }
            }
            return result;
        }
    }
}
