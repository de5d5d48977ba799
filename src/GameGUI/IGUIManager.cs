using System;
using System.Collections.Generic;

namespace GameGUI
{
    /// <summary>
    /// Screens (scenes with a GUIScreen) on a stack, and windows on a stack above the screen.
    /// </summary>
    public interface IGUIManager
    {
        event Action onBeforeScreenOpening;
        event Action onAfterScreenOpened;
        IGUIScreen currentScreen { get; }
        IGUIDialog currentWindow { get; }
        int currentWindowStackSize { get; }
        int screenStackSize { get; }
        /// <summary>
        /// Oldest first; the last name is the current screen.
        /// </summary>
        List<string> screenNamesStack { get; }
        /// <summary>
        /// While set, queued dialogs wait.
        /// </summary>
        bool blockWindowQueue { get; set; }
        void registerScreen(GUIScreen screen);
        void openScreen(string screenName, string condition = "", bool addToStack = true);
        /// <summary>
        /// Opens the screen named after T; onOpened gets it once it registers.
        /// </summary>
        void openScreen<T>(string condition = "", Action<T> onOpened = null) where T : class, IGUIScreen;
        void openPreviousScreen();
        /// <summary>
        /// Goes back past the screens named skipScreenName that lie under the current one.
        /// </summary>
        void openPreviousScreen(string skipScreenName);
        void clearScreenStack();
        T loadWindow<T>() where T : class;
        List<T> getAllWindows<T>() where T : class;
        /// <summary>
        /// Runs openDialog when no window is open and the queue is not blocked, one at a time.
        /// </summary>
        void enqueueDialog(Action openDialog);
        bool isGameOnPause();
        void reset();
    }
}
