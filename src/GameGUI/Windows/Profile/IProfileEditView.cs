/*
 * Profile edit view: name, avatar image, apply event, and avatar lists keyed by string.
 */
using System;
using System.Collections.Generic;
namespace GameGUI.Windows.Profile
{
	public interface IProfileEditView : IGUIView
	{
		event Action onApply;
		string profileName { get; set; }
		string profileAvatarImage { get; set; }
		void show(Dictionary<string, List<AvatarWrapper>> avatars);
	}
}
