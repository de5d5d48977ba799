/*
 * Keeps the stack of open windows and the screen flow around them. Before a scene is replaced, the
 * windows of a screen being covered are hidden and stored under that screen, and the windows of
 * screens gone from the stack close. Once the scenes load, the stored windows of the screen shown
 * again come back and pending open callbacks run. A window shown with hidePrevious hides the one
 * beneath it and brings it back on close. Enqueued dialog actions run only while no window is open
 * and the queue is not blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using GameGUI.ScreenManagement;
using UnityEngine;

namespace GameGUI
{
    public class GUIManager : IGUIManager
    {
        private const string LogTag = "GUIManager";

        private readonly IGUILoader _guiLoader;
        private readonly IScreenManager _screenManager;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly List<IGUIDialog> _windows = new List<IGUIDialog>();
        /// <summary>
        /// Maps a shown window to the window it hid, so removeWindow can show that window again.
        /// </summary>
        private readonly Dictionary<IGUIDialog, IGUIDialog> _hiddenBy = new Dictionary<IGUIDialog, IGUIDialog>();
        private readonly Queue<Action> _dialogQueue = new Queue<Action>();
        private readonly List<KeyValuePair<Type, Action<IGUIScreen>>> _screenCallbacks = new List<KeyValuePair<Type, Action<IGUIScreen>>>();
        /// <summary>
        /// Windows set aside for each covered screen until that screen is shown again or leaves the
        /// stack.
        /// </summary>
        private readonly Dictionary<ScreenInstanceData, List<IGUIDialog>> _screenWindows = new Dictionary<ScreenInstanceData, List<IGUIDialog>>();
        /// <summary>
        /// Windows this manager deactivated when their screen was covered; only these are
        /// reactivated on return, so windows that were already inactive stay inactive.
        /// </summary>
        private readonly List<IGUIDialog> _deactivated = new List<IGUIDialog>();
        private ScreenInstanceData _shownScreen;
        private IGUIScreen _currentScreen;
        private bool _blockWindowQueue;
        /// <summary>
        /// Reentrancy guard for the dialog queue. closeAllWindows also sets it, so closing windows
        /// cannot start queued dialogs.
        /// </summary>
        private bool _runningQueue;
        /// <summary>
        /// Name from the last ScenesLoaded event; it is null between a scene replacement and the
        /// next load.
        /// </summary>
        private string _loadedScreen;

        public event Action onBeforeScreenOpening;
        public event Action onAfterScreenOpened;

        public GUIManager(IGUILoader guiLoader, IScreenManager screenManager, IEventDispatcher eventDispatcher)
        {
            _guiLoader = guiLoader;
            _screenManager = screenManager;
            _eventDispatcher = eventDispatcher;
            // A screen's callbacks wait for all its scenes (a battle screen's arena comes after its logic scene); any
            // screen change, also one made on the screen manager itself (a region's enter), hides or closes the windows left.
            _eventDispatcher.addEventListener(GlobalEventsName.OnBeforeReplacingScene, _ => { _loadedScreen = null; beforeScreenChange(); });
            _eventDispatcher.addEventListener(GlobalEventsName.ScenesLoaded, name => { _loadedScreen = name as string; restoreWindows(); runScreenCallbacks(); });
        }

        public IGUIScreen currentScreen { get { return _currentScreen != null && _currentScreen.isLoaded() ? _currentScreen : null; } }

        public IGUIDialog currentWindow
        {
            get
            {
                // Prunes destroyed windows before reading the top, so this getter changes
                // _windows.
                _windows.RemoveAll(w => !w.isLoaded());
                return _windows.Count > 0 ? _windows[_windows.Count - 1] : null;
            }
        }

        public int currentWindowStackSize { get { return currentWindow == null ? 0 : _windows.Count; } }

        private List<ScreenInstanceData> screenStack
        {
            // Only a SceneMapper exposes its stack. Any other screen manager yields an empty list,
            // and stack-based operations then do nothing.
            get { var mapper = _screenManager as SceneMapper; return mapper != null ? mapper.stack : new List<ScreenInstanceData>(); }
        }

        public int screenStackSize { get { return screenStack.Count; } }

        public List<string> screenNamesStack { get { return screenStack.Select(s => s.name).ToList(); } }

        public bool blockWindowQueue
        {
            get { return _blockWindowQueue; }
            // Unblocking runs at once any dialogs that queued while the queue was blocked.
            set { _blockWindowQueue = value; tryShowQueued(); }
        }

        #region screens

        public void registerScreen(GUIScreen screen)
        {
            _currentScreen = screen;
            screen.onDestroy += s => _eventDispatcher.executeEvent(GlobalEventsName.ScreenClosed, s.name);
            screen.ifOrOnReadyOnce(() => _eventDispatcher.executeEvent(GlobalEventsName.ScreenReady, screen.name));

            if (onAfterScreenOpened != null) onAfterScreenOpened();
            // Callbacks run from here or from ScenesLoaded, whichever comes second, because they
            // need both the registered screen and the loaded scene.
            runScreenCallbacks();
            tryShowQueued();
        }

        /// <summary>
        /// Runs the open callbacks of the current screen once it is registered and its scenes are loaded.
        /// </summary>
        private void runScreenCallbacks()
        {
            var screen = currentScreen;
            var stack = screenStack;
            // If the top stack entry is not the loaded scene, a scene of that screen is still
            // loading and the callbacks wait; an empty stack skips this check.
            if (screen == null || _loadedScreen == null || (stack.Count > 0 && stack[stack.Count - 1].name != _loadedScreen)) return;
            var callbacks = _screenCallbacks.Where(c => c.Key.IsInstanceOfType(screen)).ToList();
            // Matching callbacks are removed before they run, so each runs once, and a callback
            // that opens another screen of the same type adds a fresh entry.
            _screenCallbacks.RemoveAll(callbacks.Contains);
            foreach (var callback in callbacks) callback.Value(screen);
        }

        public void openScreen(string screenName, string condition = "", bool addToStack = true)
        {
            if (addToStack)
                _screenManager.pushScreen(screenName, condition);
            else
                _screenManager.replaceScreen(screenName, condition);
        }

        public void openScreen<T>(string condition = "", Action<T> onOpened = null) where T : class, IGUIScreen
        {
            if (onOpened != null)
                _screenCallbacks.Add(new KeyValuePair<Type, Action<IGUIScreen>>(typeof(T), s => onOpened(s as T)));
            openScreen(typeof(T).Name, condition);
        }

        public void openPreviousScreen()
        {
            openPreviousScreen(null);
        }

        public void openPreviousScreen(string skipScreenName)
        {
            var names = screenNamesStack;
            if (names.Count < 2) return;
            int times = 1;
            // Example: with stack [A, B, S, S, C] and S to skip, times goes 1, 2, 3 because
            // names[3] and names[2] are S and names[1] is B. goBack(3) then lands on B. The bound
            // always keeps the first entry.
            while (skipScreenName != null && names.Count - times > 1 && names[names.Count - 1 - times] == skipScreenName)
                times++;
            _screenManager.goBack(times);
        }

        public void clearScreenStack()
        {
            var stack = screenStack;
            // Keeps only the top entry by removing the entries below it from the list the mapper
            // returns.
            if (stack.Count > 1) stack.RemoveRange(0, stack.Count - 1);
        }

        /// <summary>
        /// The windows of a screen that another is pushed over wait hidden until the user comes back to it (a window
        /// that opened the screen, as the shop a booster's, is there again); those of a screen left close without
        /// animation.
        /// </summary>
        private void beforeScreenChange()
        {
            if (onBeforeScreenOpening != null) onBeforeScreenOpening();
            var stack = screenStack;
            int shownAt = _shownScreen != null ? stack.IndexOf(_shownScreen) : -1;
            // Windows are stored only when the shown screen is still on the stack but no longer on
            // top, meaning it was covered by a push. A replace or a go back skips this.
            if (shownAt >= 0 && shownAt < stack.Count - 1)
            {
                _windows.RemoveAll(w => !w.isLoaded());
                // Only active windows are deactivated and recorded.
                foreach (var window in _windows.Where(w => gameObjectOf(w).activeSelf))
                {
                    gameObjectOf(window).SetActive(false);
                    _deactivated.Add(window);
                }
                _screenWindows[_shownScreen] = _windows.ToList();
                _windows.Clear();
            }
            // Runs after storing, so stored windows are no longer in _windows and survive. Only
            // the windows still open and the stored sets of screens gone from the stack close.
            closeAllWindows(screen => !stack.Contains(screen));
            _shownScreen = stack.Count > 0 ? stack[stack.Count - 1] : null;
        }

        private void restoreWindows()
        {
            List<IGUIDialog> windows;
            // Restores only when the loaded scene is the shown screen itself.
            if (_shownScreen == null || _shownScreen.name != _loadedScreen || !_screenWindows.TryGetValue(_shownScreen, out windows)) return;
            _screenWindows.Remove(_shownScreen);
            // Inserted at the bottom, beneath any windows that opened while the screen was
            // loading.
            _windows.InsertRange(0, windows.Where(w => w.isLoaded()));
            foreach (var window in windows.Where(_deactivated.Contains))
            {
                _deactivated.Remove(window);
                if (window.isLoaded()) gameObjectOf(window).SetActive(true);
            }
        }

        private static GameObject gameObjectOf(IGUIDialog window)
        {
            return window.GetComponent<Transform>().gameObject;
        }

        #endregion

        #region windows

        public T loadWindow<T>() where T : class
        {
            var window = _guiLoader.loadDialog<T>();
            var dialog = window as IGUIDialog;
            if (dialog == null) return window;

            _windows.Add(dialog);
            dialog.onClosing += removeWindow;
            // removeWindow runs on closing and again on closed; the second call finds the window
            // already removed and returns early.
            dialog.onClosed += v => removeWindow(dialog);
            dialog.onReadyOnce += v => _eventDispatcher.executeEvent(GlobalEventsName.DialogReady, v.name);
            // onReady fires on every show, so hiding the window beneath repeats with each show.
            dialog.onReady += v => onWindowShow(dialog);
            return window;
        }

        public List<T> getAllWindows<T>() where T : class
        {
            _windows.RemoveAll(w => !w.isLoaded());
            return _windows.OfType<T>().ToList();
        }

        /// <summary>
        /// A window is ready each time it shows (it loads inactive).
        /// </summary>
        private void onWindowShow(IGUIDialog dialog)
        {
            _eventDispatcher.executeEvent(GlobalEventsName.DialogShowed, dialog.name);
            int index = _windows.IndexOf(dialog);
            // Index 0 has nothing beneath it, and a window not in the list gives -1; both stop
            // here.
            if (index < 1 || !dialog.hidePrevious) return;
            var previous = _windows[index - 1];
            // A modal window beneath stays visible, and a window already hidden is not recorded.
            if (previous.isLoaded() && previous.isShowed && !previous.isModal)
            {
                previous.hide();
                _hiddenBy[dialog] = previous;
            }
        }

        private void removeWindow(IGUIDialog dialog)
        {
            if (!_windows.Remove(dialog)) return;
            IGUIDialog previous;
            if (_hiddenBy.TryGetValue(dialog, out previous))
            {
                _hiddenBy.Remove(dialog);
                // The hidden window is shown again only if it is still open; one closed in the
                // meantime is left alone.
                if (previous.isLoaded() && _windows.Contains(previous)) previous.show();
            }
            _eventDispatcher.executeEvent(GlobalEventsName.DialogClosed, dialog.name);
            // The queue gets a turn only once the last window is gone.
            if (currentWindow == null)
            {
                _eventDispatcher.executeEvent(GlobalEventsName.NoDialogsOpened, null);
                tryShowQueued();
            }
        }

        /// <summary>
        /// The open windows close, and so do those kept for the screens that left picks. The queue waits meanwhile: the
        /// windows of the next screen are not open yet.
        /// </summary>
        private void closeAllWindows(Func<ScreenInstanceData, bool> left)
        {
            foreach (var screen in _screenWindows.Keys.Where(left).ToList())
            {
                _windows.AddRange(_screenWindows[screen]);
                _screenWindows.Remove(screen);
            }
            // The flag is saved and restored, so a queue run already in progress keeps its guard.
            bool running = _runningQueue;
            _runningQueue = true;
            // Iterates a copy, because closing a window calls removeWindow, which edits _windows.
            foreach (var window in _windows.ToArray())
            {
                _deactivated.Remove(window);
                _hiddenBy.Remove(window);
                if (window.isLoaded()) window.close(true, false);
            }
            _runningQueue = running;
            _windows.Clear();
        }

        public void enqueueDialog(Action openDialog)
        {
            _dialogQueue.Enqueue(openDialog);
            tryShowQueued();
        }

        /// <summary>
        /// A queued action that opens no window lets the next one run at once.
        /// </summary>
        private void tryShowQueued()
        {
            if (_runningQueue) return;
            _runningQueue = true;
            try
            {
                // currentWindow is read again on each pass, so an action that opens a window stops
                // the loop, and the next action runs when that window closes.
                while (!_blockWindowQueue && _dialogQueue.Count > 0 && currentWindow == null)
                    _dialogQueue.Dequeue()();
            }
            finally
            {
                // finally resets the guard even when an action throws; the remaining actions stay
                // queued for a later call.
                _runningQueue = false;
            }
        }

        #endregion

        public bool isGameOnPause()
        {
            var window = currentWindow;
            // Paused only while the top window is showing and its mode has the Pause flag.
            return window != null && window.isShowed && (window.uiMode & UIMode.Pause) != 0;
        }

        public void reset()
        {
            _dialogQueue.Clear();
            _screenCallbacks.Clear();
            _blockWindowQueue = false;
            // The predicate matches every screen, so all stored screen windows close as well.
            closeAllWindows(screen => true);
        }
    }
}
