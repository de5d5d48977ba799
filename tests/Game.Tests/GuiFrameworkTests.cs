/*
 * Exercises the GUI manager and scene mapper on plain Unity GameObjects. The loader builds each
 * dialog by adding the requested component to a new GameObject, and storage knows only the scene
 * map file. Fired events are recorded as name:parameter strings, and coroutines are recorded but
 * never run. The tests cover the screen stack and going back, the window stack with its dialog
 * queue, and the sorted, filtered list model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using GameGUI;
using GameGUI.ListView;
using GameGUI.ScreenManagement;
using UnityEngine;

using Xunit;

namespace Game.Tests
{
    public class GuiFrameworkTests
    {
        public class FirstWindow : GUIView, IGUIDialog
        {
            public event Action<IGUIDialog> onClosing;
            public bool isModal { get; set; }
            public UIMode uiMode { get { return UIMode.Pause; } }
            public BlurSettings blurSettings { get { return null; } }
            public bool hidePrevious { get { return true; } }
            public bool isCleanup { get { return false; } }
            public void show(bool modal) { isModal = modal; show(); }
            /// <summary>
            /// Closing only raises onClosing with this window and never destroys its GameObject.
            /// </summary>
            public void close(bool force, bool withAnimation = true) { if (onClosing != null) onClosing(this); }
        }
        public class SecondWindow : FirstWindow { }

        class Loader : IGUILoader
        {
            public T loadDialog<T>(Transform parent = null) where T : class { return new GameObject(typeof(T).Name).AddComponent(typeof(T)) as T; }
            public T loadPanel<T>(Transform parent = null) where T : class { return loadDialog<T>(parent); }
            public T loadWidget<T>(Transform parent = null, bool ignoreParent = false) where T : class { return loadDialog<T>(parent); }
            public GameObject load(string uiName, UIType type, Transform parent) { return new GameObject(uiName); }
            public GameObject load(string uiName, string path, Transform parent) { return new GameObject(uiName); }
        }

        class Events : IEventDispatcher
        {
            public readonly List<string> fired = new List<string>();
            public string logTag { get; set; }
            public void executeEvent(string eventName, object parameter) { fired.Add(eventName + ":" + parameter); }
            public void executeEventImmediately(string eventName, object parameter) { executeEvent(eventName, parameter); }
            /// <summary>
            /// Listeners are neither stored nor called, so only the fired list shows what was
            /// dispatched.
            /// </summary>
            public IDisposable addEventListener(string eventName, Action<object> handler) { return null; }
            public void removeEventListener(string eventName, Action<object> handler) { }
        }

        class Storage : IStorage
        {
            public string readText(string fileName)
            {
                // Only the scene map path yields text, in which BattleScreen maps to the
                // arena_forest scene under the arena_1 condition; any other file reads as null,
                // and fileExists reports false.
                return fileName == Core.Settings.SceneMapPath
                    ? "{\"map\":{\"BattleScreen\":[{\"logic\":\"BattleScreen\",\"scenes\":[{\"scene\":\"arena_forest\",\"condition\":{\"arena_1\":\"\"}}]}]}}"
                    : null;
            }
            public byte[] readFile(string fileName) { return null; }
            public bool fileExists(string fileName) { return readText(fileName) != null; }
        }

        class Coroutines : IHomeThreadHelper
        {
            public readonly List<IEnumerator> started = new List<IEnumerator>();
            /// <summary>
            /// Actions run at once on the calling thread; coroutines are only recorded, never
            /// stepped.
            /// </summary>
            public void execute(Action<object> action, object parameter = null) { action(parameter); }
            public ICoroutineState executeCoroutine(IEnumerator coroutine, Action onDone = null) { started.Add(coroutine); return null; }
            public void clean() { started.Clear(); }
        }

        [Fact]
        public void screensStackAndGoBackPastSkippedScreens()
        {
            var settings = new Core.Settings(new Storage(), new Platform.JsonToDictionary(), new Platform.Json.JsonParser());
            var events = new Events();
            var mapper = new SceneMapper(settings, events, new Coroutines(), new Platform.Log.UnityLog());
            var gui = new GUIManager(new Loader(), mapper, events);

            mapper.setScreen("GlobalMapScreen");
            gui.openScreen("sc_region_1");
            // The arena_1 parameter meets the scene map's condition, which picks arena_forest as
            // the environment scene.
            gui.openScreen("BattleScreen", "arena_1");
            Assert.Equal("arena_forest", mapper.currentScreen.environmentScene);
            gui.openScreen("BoosterScreen");
            Assert.Equal(new[] { "GlobalMapScreen", "sc_region_1", "BattleScreen", "BoosterScreen" }, gui.screenNamesStack);

            // Going back to BattleScreen removes it and everything above it, leaving
            // GlobalMapScreen and sc_region_1, and the mapper fires its before-replacing event for
            // sc_region_1.
            gui.openPreviousScreen("BattleScreen");
            Assert.Equal(2, gui.screenStackSize);
            Assert.Equal("sc_region_1", mapper.currentScreen.logicScene);
            Assert.Contains("SceneMapper.OnBeforeReplacingScene:sc_region_1", events.fired);

            // With false as the third argument the new screen takes the top slot instead of being
            // pushed, so sc_region_1 is replaced and the size stays 2.
            gui.openScreen("GlobalMapScreen", string.Empty, false);
            Assert.Equal(new[] { "GlobalMapScreen", "GlobalMapScreen" }, gui.screenNamesStack);
            // Both entries are now GlobalMapScreen, which this check refuses, so goBack(1) finds
            // no screen to open and leaves the stack as it was.
            mapper.onCheckSceneOpen += name => name != "GlobalMapScreen";
            mapper.goBack(1);
            Assert.Equal(2, gui.screenStackSize);
        }

        [Fact]
        public void windowsStackAndQueuedDialogsOpenOneAtATime()
        {
            var gui = new GUIManager(new Loader(), null, new Events());
            var opened = new List<string>();
            // No window is open, so the first queued dialog runs at once; the second waits while
            // that window stays open.
            gui.enqueueDialog(() => { opened.Add("first"); gui.loadWindow<FirstWindow>(); });
            gui.enqueueDialog(() => { opened.Add("second"); gui.loadWindow<FirstWindow>(); });
            Assert.Equal(new[] { "first" }, opened);

            var first = gui.currentWindow;
            var second = gui.loadWindow<SecondWindow>();
            Assert.Same(second, gui.currentWindow);
            Assert.Equal(2, gui.currentWindowStackSize);
            Assert.Single(gui.getAllWindows<SecondWindow>());

            // Closing SecondWindow returns to the first window; the queue does not advance because
            // a window is still open.
            second.close(true);
            Assert.Same(first, gui.currentWindow);
            Assert.Equal(new[] { "first" }, opened);

            // While the queue is blocked, destroying the last window empties the stack without
            // running the waiting dialog; unblocking runs it, and it opens one window.
            gui.blockWindowQueue = true;
            UnityEngine.Object.DestroyImmediate(((Component)first).gameObject);
            Assert.Null(gui.currentWindow);
            Assert.Equal(new[] { "first" }, opened);
            gui.blockWindowQueue = false;
            Assert.Equal(new[] { "first", "second" }, opened);
            Assert.Equal(1, gui.currentWindowStackSize);
        }

        [Fact]
        public void listModelAddsRemovesSortsAndFilters()
        {
            var model = new ItemsListViewEventModel<int>();
            var added = new List<int>();
            var removed = new List<object>();
            model.onAdded += (item, index) => added.Add(index);
            model.onRemoving += removed.Add;
            // The comparer is set before any items arrive and takes effect on refresh, turning 5,
            // 1, 4 into 1, 4, 5; replace fires no onAdded.
            model.sort((a, b) => a.CompareTo(b));
            model.replace(new[] { 5, 1, 4 });
            model.refresh();
            Assert.Equal(new[] { 1, 4, 5 }, model.current);

            // An added item goes straight to its sorted place, index 1 between 1 and 4, and
            // onAdded reports that index.
            model.add(3);
            Assert.Equal(new[] { 1, 3, 4, 5 }, model.current);
            Assert.Equal(new[] { 1 }, added);

            model.remove(4);
            Assert.Equal(new object[] { 4 }, removed);
            Assert.Equal(new[] { 1, 3, 5 }, model.current);

            // After filtering, current, count and getItem see only 3 and 5, while has still finds
            // the filtered-out 1.
            model.filter(x => x > 1);
            model.refresh();
            Assert.Equal(new[] { 3, 5 }, model.current);
            Assert.True(model.has(x => x == 1));
            Assert.Equal(2, model.count);
            Assert.Equal(3, model.getItem(0));
        }
    }
}
