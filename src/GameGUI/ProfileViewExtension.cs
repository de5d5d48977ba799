/*
 * Adds an extension that fills a ProfileView from the users library for a given user id and
 * colours the user's own profile differently from other users' profiles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public static class ProfileViewExtension
    {
        public static void update(this ProfileView view, string userId)
        {
            var resolver = TheGame.ioc.getClass<IUsersLibrary>();
            // The view is updated only inside the callback, and not at all if the user comes back
            // null.
            resolver.getUser(userId, user =>
            {
                if (user != null)
                {
                    var playerId = TheGame.ioc.getClass<Game.IPlayerState>().id;
                    var playerModel = TheGame.ioc.getClass<Windows.Profile.IProfileModel>();
                    var avatarId = playerModel.avatarIdToImageId(user.avatar);
                    // Compares against the local player's id, so the caller's own profile gets
                    // ColorAction and everyone else gets ColorInfo.
                    var isSelf = userId == playerId;

                    // userId has to be a numeric string, because long.Parse throws on anything
                    // else.
                    view.update(long.Parse(userId),
                        GUIConstant.getAvatar(avatarId),
                        user.name,
                        user.status,
                        user.last_online,
                        isSelf ? GUIConstant.ColorAction : GUIConstant.ColorInfo,
                        user.locked
                    );
                }
            });
        }
    }
}
