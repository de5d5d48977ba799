/*
 * A server-backed profile service, bound to IProfileModel in the IoC container. It fetches other
 * players' profiles, sends nickname, avatar and privacy changes, converts between avatar ids and
 * image ids through the avatar library, and groups all avatar templates for the picker window. On
 * construction it tracks state changes under the local player's game_profile key and raises
 * onProfileUpdated for each change. Dispose cancels that tracking with the same key and handler.
 * Static helpers classify chat-block reason strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Core;
using Data.GameObjects;
using Data.Server.Game;
using Game;
using Game.Avatar;
using Server.Auxiliary;

namespace GameGUI.Windows.Profile {
    public class ProfileModelReg : IServiceInitializer {
        public void registerServices(IIoC ioc) {
            ioc.register<IProfileModel, ProfileModel>();
        }
    }

    public class ProfileModel : ServerModel, IProfileModel {
        #region Inner Types

        /// <summary>
        /// Chat-block reason codes; the helpers below group the room-count pair and the level pair.
        /// </summary>
        public const string ChatUnavalibleBlockedReason    = "in_your_blacklist";
        public const string ChatUnavalibleYouBlockedReason = "you_on_blacklist";

        public const string ChatLimitYourBlockedReason    = "your_limit_private_room";
        public const string ChatLimitPlayerBlockedReason  = "limit_private_room";

        public const string ChatLimitYourLevelReason      = "your_level";
        public const string ChatLimitPlayerLevelReason    = "level";
        #endregion

        #region Class Constants

        private const string LogTag = "ProfileModel";

        #endregion

        #region Class Variables

        private readonly ILog                                         _log;
        private readonly IPlayerState                                 _playerState;
        private readonly IClientWithUI                                _clientWithUI;
        private readonly ISimpleLibrary<AvatarTemplate>               _avatarLibrary;

        #endregion

        #region Constructor

        public ProfileModel(ILog log, Server.IServer server, IClientWithUI clientWithUI, IPlayerState playerState, ISimpleLibrary<AvatarTemplate> avatarLibrary) 
            : base(log, server)
        {
            _log           = log;
            _playerState   = playerState;
            _clientWithUI  = clientWithUI;
            _avatarLibrary = avatarLibrary;
            // The key is built from playerId here, and Dispose rebuilds the same string, so both
            // must see the same playerId.
            stateChangeTrack(string.Format("game_profile.{0}", _playerState.playerId), onProfileStateChanged);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Recomputed on every read, so each access builds a new dictionary from the library and
        /// the current player state.
        /// </summary>
        public Dictionary<string, List<AvatarWrapper>> avatars{ get { return getAvatars(); } }

        public static bool isChatBlockReasonRoomCountLimit(string reason) {
            return reason == ChatLimitYourBlockedReason ||
                   reason == ChatLimitPlayerBlockedReason;
        }

        public static bool isChatBlockReasonLevelReason(string reason) {
            return reason == ChatLimitYourLevelReason || 
                   reason == ChatLimitPlayerLevelReason;
        }

        #endregion

        #region Events

        public event Action onProfileUpdated;

        #endregion

        #region IDisposable

        public override void Dispose() {
            stateChangeTrackCancel(string.Format("game_profile.{0}", _playerState.playerId), onProfileStateChanged);
            base.Dispose();
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Запрашивает профиль другого игрока
        /// Игрок указан параметром в запросе
        /// </summary>
        /// <param name="userId">id игрока</param>
        /// <param name="onReady">метод, который будет вызван после получения профиля</param>
        public void get(long userId, Action<ProfileDetailed> onReady) {
            _log.LogFormat(LogTag, "asking profile info for '{0}'", userId);
            _clientWithUI.sendWithUIBlock(
                              new SMGetGameProfile(userId),
                              (string name, Dictionary<string, object> message) => {
                                  Profiles profiles = message.asObject<Profiles>();
                                  ProfileDetailed profile;
                                  // TryGetValue leaves profile null when the response lacks this
                                  // id, so onReady can get null after a successful reply as well
                                  // as after an error.
                                  profiles.game_profile.TryGetValue(userId.ToString(), out profile);
                                  if (onReady != null)
                                      onReady(profile);
                              },
                              (string error) => {
                                  _log.LogError(LogTag, error);
                                  if (onReady != null)
                                      onReady(null);
                              },
                              true);
        }

        /// <summary>
        /// The response payload is ignored; onDone runs on success, and onError receives the error
        /// string.
        /// </summary>
        public void setNickname(string name, Action onDone, Action<string> onError) {
            _clientWithUI.sendWithUIBlock(
                new SMChangeName(name),
                (_, __) => onDone(),
                onError,
                false);
        }

        public void setAvatar(string avatarImage, Action onDone, Action<string> onError) {
            // Converts the UI's image id back to the avatar id the server message needs. With no
            // matching template, nothing is sent and neither callback runs.
            string avatarId = imageIdToAvatarId(avatarImage);
            if (string.IsNullOrEmpty(avatarId))
                return;
            _clientWithUI.sendWithUIBlock(
                new SMChangeAvatar(avatarId),
                (_, __) => onDone(),
                onError,
                false);
        }

        public void setProfileSettings(bool profileVisible, bool searchLocked) {
            // Sent directly, without UI blocking or callbacks.
            server.sendMessage(new SMChangeProfileSettings(profileVisible, searchLocked));
        }

        public string avatarIdToImageId(string avatarId) {
            var item = _avatarLibrary.itemById(avatarId);
            // null when the id is not in the library.
            return item == null ? null : item.image_id;
        }

        public string imageIdToAvatarId(string imageId) {
            string avatarId;
            // Returns the key of the template whose image_id matches; setAvatar treats a null or
            // empty result as no match.
            _avatarLibrary.find(pair => pair.image_id == imageId, out avatarId);
            return avatarId;
        }

        private Dictionary<string, List<AvatarWrapper>> getAvatars() {
            var result = new Dictionary<string, List<AvatarWrapper>>();
            var allAvatars = _avatarLibrary.keys;
            // The ids the player owns, taken from the keys of the state's available map.
            var availableAvatars = _playerState.state.avatar.available.Keys.ToList();
            _log.LogFormat(LogTag, "available avatars: {0}", availableAvatars.toString(null));
            for (int index = 0; index < allAvatars.Count; index++) {
                var avatarId = allAvatars[index];
                var template = _avatarLibrary.itemById(avatarId);
                List<AvatarWrapper> group;
                // Groups are created on first use while walking the library keys in order. For
                // example, keys a (default), b (vip) and c (default) give default: [a, c] and vip:
                // [b].
                if (!result.TryGetValue(template.group, out group)) {
                    group = new List<AvatarWrapper>();
                    result.Add(template.group, group);
                }

                group.Add(new AvatarWrapper(
                              avatarId,
                              availableAvatars.Contains(avatarId),
                              template));
            }

            return result;
        }

        /// <summary>
        /// The message content is ignored; subscribers are only told that the profile changed.
        /// </summary>
        private void onProfileStateChanged(string command, Dictionary<string, object> message) {
            if (onProfileUpdated != null)
                onProfileUpdated();
        }

        #endregion
    }
}
