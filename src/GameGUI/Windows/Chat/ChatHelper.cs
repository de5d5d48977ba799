/*
 * Gives access to chat configuration and adds two helpers: one tracks the newest seen message per
 * room, the other turns raw service-message strings into display data. Settings load lazily on
 * first access to chatData and are cached in a static field, so every caller shares one instance.
 */
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Chat;
using Game;
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI.Windows.Chat
{
    public static class ChatHelper
    {
        public static ChatSettings.ChatSettingParam chatData 
        {
            get
            {
                if (_chatDict == null)
                {
                    _chatDict = IoCUtility.instantiateWithDependencies<ChatSettings>(TheGame.ioc);
                }
                return _chatDict.chatSettings;
            }
        }

        /// <summary>
        /// Per-room high-water mark of seen messages; updateSeenMessages only ever moves an entry
        /// forward.
        /// </summary>
        public static Dictionary<string, MessageID> lastSeenMessages = new Dictionary<string, MessageID>();
        private static ChatSettings _chatDict = null;

        /// <summary>
        /// Compares positions as (chunk, chunk_ident) pairs and keeps the larger. Stored (3,5) with
        /// input (3,7) becomes (3,7), input (2,9) leaves it unchanged, and input (4,0) becomes
        /// (4,0). The returned MessageID is the stored object itself, so later updates change what
        /// callers hold.
        /// </summary>
        public static MessageID updateSeenMessages(string roomID, int chunk, int chunk_ident)
        {
            if (lastSeenMessages.ContainsKey(roomID))
            {
                if (lastSeenMessages[roomID].chunk < chunk)
                {
                    lastSeenMessages[roomID].chunk = chunk;
                    lastSeenMessages[roomID].chunk_ident = chunk_ident;
                }
                else if (lastSeenMessages[roomID].chunk == chunk)
                    if (lastSeenMessages[roomID].chunk_ident < chunk_ident)
                        lastSeenMessages[roomID].chunk_ident = chunk_ident;
            }
            else
            {
                MessageID newMsg = new MessageID()
                {
                    chunk = chunk, chunk_ident = chunk_ident
                };
                lastSeenMessages.Add(roomID, newMsg);
            }
            return lastSeenMessages[roomID];
        }

        public static ServiceMessage getServiceMessage(string message)
        {
            var playerState = TheGame.ioc.getClass<IPlayerState>();
            var sm = new ServiceMessage();
            // The message format is key&params, with the params separated by %. Unknown keys
            // return an empty ServiceMessage.
            var sub = message.Split('&');
            var key = sub[0];
            var text = "";
            if (sub.Length > 1)
                text = sub[1];

            var dict = chatData.service_messages;
            if (dict.ContainsKey(key))
            {
                var msg = dict[key];
                sm = new ServiceMessage()
                {
                    locReason = msg.l10n[0]
                };
                // Parameters are read by position: the n-th name in msg.parameters takes the n-th
                // %-separated value, and names past the end of the values are skipped.
                var subText = text.Split('%');
                var index = 0;
                if(msg.parameters != null)
                foreach (var param in msg.parameters)
                {
                    if (subText.Length > index)
                    {
                        if (param == "user_id")
                        {
                            sm.banUserId = subText[index];
                            sm.banUserName = "...";
                            // The name starts as a placeholder, and the callback writes into the
                            // same ServiceMessage that is returned, so it changes whenever getUser
                            // invokes it.
                            TheGame.ioc.getClass<IUsersLibrary>().getUser(sm.banUserId, (user) =>
                            {
                                sm.banUserName = user.name;
                            });
                        }
                        else if (param == "duration")
                        {
                            // int.Parse throws if the duration value is not an integer.
                            sm.banTime = Common.TimeFormatter.formatTimeShort(int.Parse(subText[index]),false);
                        }
                    }
                    ++index;
                }
                // With two localizations, the first is used when banUserId matches the local
                // player's id and the second for everyone else.
                if (msg.l10n.Count > 1)
                {
                    sm.locReason = (sm.banUserId == playerState.id) ? msg.l10n[0] : msg.l10n[1];
                }
            }
            return sm;
        }
    }
}
