/*
 * Declares the profile model: avatars grouped by string key, an update event, profile fetch by
 * user id, nickname and avatar setters with success and error callbacks, visibility and search
 * settings, and avatar id conversions.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
namespace GameGUI.Windows.Profile
{
	public interface IProfileModel : IServerModel, IDisposable
	{
		Dictionary<string, List<AvatarWrapper>> avatars { get; }
		event Action onProfileUpdated;
		void get(long userId, Action<ProfileDetailed> onReady);
		void setNickname(string name, Action onDone, Action<string> onError);
		void setAvatar(string avatarImage, Action onDone, Action<string> onError);
		void setProfileSettings(bool profileVisible, bool searchLocked);
		string avatarIdToImageId(string avatarId);
		string imageIdToAvatarId(string imageId);
	}
}
