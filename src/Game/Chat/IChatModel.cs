/*
 * Declares the chat contract that callers go through, rather than through ChatModel directly.
 * Rooms are identified by string ids, and their messages are addressed by chunk numbers, as
 * getHistory and lastChunk show. Listeners register per room through subscribe and unregister
 * through remove, passing the same callback. Room-list changes and empty history replies arrive
 * through the events. Private rooms, moderation by room or user id, and clan requests are handled
 * through the same model.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Chat;
using GameGUI.Windows.Chat;

namespace Game.Chat
{
    public interface IChatModel
    {
        event Action onReceiveEmptyHistory;
        event Action<List<string>> onRoomsUpdate;

        RemoteChatStorage remoteChatStorage { get; set; }
        GOChat chat { get; }

        void saveStorage();
        int lastChunk(string room_id);
        void sendMessage(string room_id, string message);
        void getHistory(string room_id, int chunk_id);
        void createPrivateRoom(string userId);
        void leavePrivateRoom(string roomId);
        void reportMesage(string roomId, int chunk, int chunk_ident);
        void banUser(string roomId, int duration);
        void unbanUser(string roomId);
        void unbanUserById(int userId);
        RoomInfo getRoomInfoByUserID(int userId);
        bool checkReportRights();
        /// <summary>
        /// The callback receives a list of messages and an int; remove takes the same delegate, so
        /// keep a reference to detach it.
        /// </summary>
        void subscribe(string room_id, Action<List<Message>, int> onMessages);
        void remove(string room_id, Action<List<Message>, int> onMessages);
        List<string> getChatRooms();
        bool isAnyRooms();
        RoomInfo getRoomInfoByKey(string id);
        List<Message> getClanRequests();
        void clearNotifOnRoom(string roomID);
    }
}
