/*
 * Turns screen requests into scene loads and keeps a navigation stack whose last entry is the
 * current screen. Each navigation call asks canOpen first, builds a ScreenInstanceData from the
 * settings map, changes the stack, then starts a coroutine on the home thread that unloads and
 * loads scenes. goBack reloads a stored entry without mapping it again, and loadChildScreen swaps
 * only the current screen's child scene. Listeners hear OnBeforeReplacingScene before a full swap
 * and ScenesLoaded after every load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameGUI.ScreenManagement
{
    /// <summary>
    /// Maps a screen name to its scenes through the SceneMap settings and keeps the screen stack.
    /// The logic scene replaces all loaded scenes but the permanent one; the environment, shared and child scenes are
    /// added to it. A screen not in the map is a logic scene of the same name.
    /// </summary>
    public class SceneMapper : IScreenManager
    {
        private const string LogTag = "SceneMapper";

        private readonly ISettings _settings;
        private readonly IEventDispatcher _eventDispatcher;
        private readonly IHomeThreadHelper _homeThread;
        private readonly ILog _log;

        /// <summary>
        /// Ordered bottom to top; the navigation methods here only remove entries from the end or
        /// clear the list.
        /// </summary>
        public readonly List<ScreenInstanceData> stack = new List<ScreenInstanceData>();

        /// <summary>
        /// Vetoes for opening a screen: every subscriber must return true, as checked in canOpen.
        /// </summary>
        public event Func<string, bool> onCheckSceneOpen;

        public SceneMapper(ISettings settings, IEventDispatcher eventDispatcher, IHomeThreadHelper homeThread, ILog log)
        {
            _settings = settings;
            _eventDispatcher = eventDispatcher;
            _homeThread = homeThread;
            _log = log;
        }

        public ScreenInstanceData currentScreen { get { return stack.Count > 0 ? stack[stack.Count - 1] : null; } }

        public void pushScreen(string screenName, string condition = "", string[] parameters = null)
        {
            // The empty action leaves the stack as it is, so the new screen goes on top.
            open(screenName, condition, parameters, () => { });
        }

        public void replaceScreen(string screenName, string condition = "", string[] parameters = null)
        {
            // Drops the top entry, if any, before the new one is added; on an empty stack this
            // acts like pushScreen.
            open(screenName, condition, parameters, () => { if (stack.Count > 0) stack.RemoveAt(stack.Count - 1); });
        }

        public void setScreen(string screenName, string condition = "", string[] parameters = null)
        {
            // Empties the whole history, so the new screen becomes the only entry.
            open(screenName, condition, parameters, stack.Clear);
        }

        public void loadChildScreen(string childSceneName, string[] parameters = null)
        {
            var current = currentScreen;
            // A child needs a current screen; a refused child leaves the recorded child and the
            // loaded scenes unchanged.
            if (current == null || !canOpen(childSceneName)) return;
            var previous = current.childEnvironmentScene;
            // The previous child, if any, is unloaded first; since single is false, nothing else
            // is replaced.
            current.childEnvironmentScene = childSceneName;
            _homeThread.executeCoroutine(loadScenes(previous != null ? new[] { previous } : new string[0], new[] { childSceneName }, false, current.name));
        }

        public void goBack(int times)
        {
            if (stack.Count < 2) return;
            // Example: with 4 entries, times 5 becomes 3 and times 0 becomes 1, so the bottom
            // entry always stays.
            times = Mathf.Clamp(times, 1, stack.Count - 1);
            // The entry that will be on top after the removal; with 4 entries and times 2 it is
            // stack[1].
            var target = stack[stack.Count - 1 - times];
            if (!canOpen(target.name)) return;
            // Entries are removed only after the check passed, so a refused goBack keeps the stack
            // intact.
            stack.RemoveRange(stack.Count - times, times);
            target.childEnvironmentScene = null;
            load(target);
        }

        private bool canOpen(string screenName)
        {
            // TryOpenScreen is sent for every attempt, even one a check then refuses.
            _eventDispatcher.executeEvent(GlobalEventsName.TryOpenScreen, screenName);
            if (onCheckSceneOpen == null) return true;
            // Each subscriber is called separately so the first false stops the loop and later
            // checks never run; invoking the multicast event directly would only return the last
            // result.
            foreach (Func<string, bool> check in onCheckSceneOpen.GetInvocationList())
            {
                if (!check(screenName))
                {
                    _log.LogFormat(LogTag, "opening '{0}' refused", screenName);
                    return false;
                }
            }
            return true;
        }

        private void open(string screenName, string condition, string[] parameters, Action changeStack)
        {
            if (!canOpen(screenName)) return;
            // Mapping runs before changeStack, so currentScreen is still the previous screen and
            // mergeEnvironment can reuse its environment even when setScreen clears the stack.
            var data = map(screenName, condition, parameters);
            changeStack();
            stack.Add(data);
            load(data);
        }

        private void load(ScreenInstanceData data)
        {
            _eventDispatcher.executeEventImmediately(GlobalEventsName.OnBeforeReplacingScene, data.name);
            _homeThread.executeCoroutine(loadScenes(null, data.scenes.ToArray(), true, data.name));
        }

        /// <summary>
        /// When single is set, the first scene replaces every loaded scene but the permanent one (which
        /// holds the global canvas), in the same frame, and becomes the active scene; the rest come additively.
        /// </summary>
        private IEnumerator loadScenes(string[] unload, string[] scenes, bool single, string screenName)
        {
            // Scene names are gathered into an array before any unload starts; these unloads are
            // not awaited, so they run alongside the loads below.
            if (single)
                foreach (var scene in Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray())
                    if (scene != Platform.PermanentGameObjects.PermanentGO)
                        SceneManager.UnloadSceneAsync(scene);
            // Explicit unloads, such as a previous child scene, are awaited one at a time before
            // anything loads.
            foreach (var scene in unload ?? new string[0])
                yield return SceneManager.UnloadSceneAsync(scene);
            for (int i = 0; i < scenes.Length; i++)
            {
                _log.LogFormat(LogTag, "loading scene '{0}' for '{1}'", scenes[i], screenName);
                // Always additive, even when single, so the permanent scene stays; the old scenes
                // were already unloaded above.
                var loading = SceneManager.LoadSceneAsync(scenes[i], LoadSceneMode.Additive);
                // Only the first scene of a full screen load becomes active, once its own load
                // completes.
                if (single && i == 0)
                    loading.completed += _ => SceneManager.SetActiveScene(SceneManager.GetSceneByName(scenes[0]));
                yield return loading;
            }
            // Sent only after every scene has finished loading.
            _eventDispatcher.executeEvent(GlobalEventsName.ScenesLoaded, screenName);
        }

        /// <summary>
        /// Picks the first mapped entry whose condition holds the given condition (as key or
        /// value), or that has no condition; nested scenes are picked the same way and override
        /// what they name.
        /// </summary>
        private ScreenInstanceData map(string screenName, string condition, string[] parameters)
        {
            // Defaults: a screen missing from the map is its own logic scene, with no environment
            // or shared scene.
            var data = new ScreenInstanceData { name = screenName, condition = condition, parameters = parameters, logicScene = screenName };
            var sceneMap = _settings.sceneMap;
            List<MappedScene> entries = null;
            if (sceneMap != null && sceneMap.map != null)
                sceneMap.map.TryGetValue(screenName, out entries);
            var previous = currentScreen;
            while (entries != null && entries.Count > 0)
            {
                // A matching condition wins over an unconditioned entry: with condition "night",
                // an entry whose condition has "night" as key or value is taken before the first
                // entry with no condition.
                var entry = entries.FirstOrDefault(e => matches(e, condition)) ?? entries.FirstOrDefault(e => e.condition == null || e.condition.Count == 0);
                if (entry == null) break;
                if (!string.IsNullOrEmpty(entry.logic)) data.logicScene = entry.logic;
                if (!string.IsNullOrEmpty(entry.scene)) data.environmentScene = entry.scene;
                if (!string.IsNullOrEmpty(entry.shared)) data.sharedScene = entry.shared;
                // mergeEnvironment keeps the previous screen's environment and overrides the
                // entry's own scene.
                if (entry.mergeEnvironment && previous != null && previous.environmentScene != null) data.environmentScene = previous.environmentScene;
                // This tests the caller's parameters, not data.parameters, so when none were given
                // each deeper entry's parameters override an outer entry's.
                if (entry.parameters != null && parameters == null) data.parameters = entry.parameters;
                // Descends into the chosen entry's nested scenes; the loop ends when there are
                // none or none fits.
                entries = entry.scenes;
            }
            // An environment equal to the logic scene is dropped, so the same scene is not listed
            // twice.
            if (data.environmentScene == data.logicScene) data.environmentScene = null;
            return data;
        }

        private static bool matches(MappedScene entry, string condition)
        {
            // An empty condition never matches, so such calls can only take unconditioned entries.
            if (entry.condition == null || string.IsNullOrEmpty(condition)) return false;
            return entry.condition.ContainsKey(condition) || entry.condition.ContainsValue(condition);
        }
    }
}
