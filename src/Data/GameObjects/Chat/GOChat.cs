/*
 * Defines chat data. GOChat maps string keys to ChatRoom records that hold messages, paged
 * history, type, members and bans. Message extends the fields of ServerMessage with display state:
 * parsed dates, sender profile, ban and report flags, and service or request details. Only
 * Message.requestId has logic; it reads a request id out of the message text.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using GameGUI;
using UnityEngine;
using Data;
using Data.GameObjects.League;

namespace Data.GameObjects.Chat
{
	public class GOChat
	{
        public Dictionary<string, ChatRoom> rooms;
    }

    class ReqRoom
    {
        public int chunk_ident;
        public string room_id;
        public int chunk;
    }

    public class ChatRoom
	{
        public long created_at;
		public List<Message> message;
		public List<List<object>> history;
		public int last_history_chunk;
        public int last_history_chunk_ident;
		public RoomType type;
        public List<string> members;
        public Dictionary<string, BanInfo> bans;
    }

	public class ServerMessage
	{
		public int chunk_ident;
		public int chunk;
		public long date;
		public long user_id;
		public string message;
		public string type;
		public Status status;
		public string room_id;
	}

	public class Message : ServerMessage
	{
		public const string DeletedUserName = "clans/clan_window/chat/deleted_member";
		public const string DeletedUserAvatar = "ava_missing_1";

		private string _requestId;

        public DateTime dateTime;
        public string shortMonthTime;
        public DateTime serverDateTime;
        public ProfileView profile = null;
        public bool isMyNewLabel = false;
        public MessageType messageType;
        public bool isWriterBanned;
        public bool canReport;
        public ServiceMessage serviceMessage;
        public RequestMessage requestMessage;
        public float size;

		/// <summary>
		/// Computed on the first read and cached in _requestId, so later changes to message are not
		/// picked up. Text starting with "request_id" yields the part between the first and second
		/// colon: "request_id:42" and "request_id:42:x" both give "42". Any other text gives an
		/// empty string, and a null message throws NullReferenceException.
		/// </summary>
		public string requestId
		{
			get
			{
				if (_requestId == null)
				{
					// Set before parsing, so if parts[1] throws because there is no colon, later
					// reads return the empty string instead of parsing again.
					_requestId = string.Empty;
					if (message.StartsWith("request_id"))
					{
						var parts = message.Split(':');
						_requestId = parts[1];
					}
				}
				return _requestId;
			}
		}
    }

    public class ServiceMessage
    {
        public string locReason;
        public string banUserId;
        public string banUserName;
        public string banTime;
        public bool isPrivate;
    }

    public class RequestMessage
    {
        public string id;
        public DonateStatus donateStatus;
        public RequestStatus requestStatus;
        public Sprite avatar;
        public int count;
        public int goal;
        public string limitTime;
        public int limitCount;
        public long? donateLimitTimeEnd = null;
        public int cardsHave = 0;
        public int ownDonate = 0;
        public bool isPlayerRequest = false;
    }

    public class BanInfo
    {
        public long expired_at;
        public string reason;
    }

    public class RoomInfo
    {
        public string id;
        public RoomType type;
        public string friendId;
        public bool isIgnore;
        public bool isFriendLock;
        public BanInfo banInfo;
    }

    public class LoadingStatus
    {
        public bool historyPending;
        public int loadedChunk = -1;
    }
}
