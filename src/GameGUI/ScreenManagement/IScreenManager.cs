/*
 * Declares screen navigation by name, each call with an optional condition and parameters, plus
 * child screens, going back a number of steps, and a predicate event onCheckSceneOpen.
 */
using System;
namespace GameGUI.ScreenManagement
{
	public interface IScreenManager
	{
		event Func<string, bool> onCheckSceneOpen;
		ScreenInstanceData currentScreen { get; }
		void pushScreen(string screenName, string condition = "", string[] parameters = null);
		void replaceScreen(string screenName, string condition = "", string[] parameters = null);
		void setScreen(string screenName, string condition = "", string[] parameters = null);
		void loadChildScreen(string childSceneName, string[] parameters = null);
		void goBack(int times);
	}
}
