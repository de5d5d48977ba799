/*
 * Loads and unloads scenes through Unity's SceneManager and lets callers wait until a set of scene
 * names is loaded. Pending waits sit in a list. They are rechecked against the currently loaded
 * scene names on each SceneManager load event, and each satisfied wait runs its callback once and
 * is removed. Unloads are tracked by name until SceneManager reports them, which
 * isAllWaitingScenesUnloaded exposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Platform
{
    internal class SceneLoadedContex
    {
        public IList<string> sceneNames;
        public Action onReady;
    }

    public class SceneLoader : ISceneLoader
    {
        private const string LogTag = "SceneLoader";

        private readonly ILog _log;
        private IHomeThreadHelper _homeThreadHelper;

        /// <summary>
        /// Holds waits not yet satisfied, each pairing the scene names with the callback to run.
        /// </summary>
        private List<SceneLoadedContex> _waitingLoadedList = new List<SceneLoadedContex>();
        private List<string> _waitingUnloadedScenes = new List<string>();

        public SceneLoader(ILog log, IHomeThreadHelper homeThreadHelper)
        {
            _log = log;
            _homeThreadHelper = homeThreadHelper;

            // These handlers stay subscribed for the loader's lifetime, so every scene load and
            // unload in the game passes through them.
            SceneManager.sceneLoaded += sceneLoaded;
            SceneManager.sceneUnloaded += sceneUnloaded;
        }

        public bool isAllWaitingScenesUnloaded
        { 
            get { return _waitingUnloadedScenes.Count == 0; } 
        }

		public void cleanLightProbes()
		{
			LightmapSettings.lightProbes   = null;
		}

        public void loadSceneAdditive( string sceneName )
        {
			SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        /// <summary>
        /// A name already pending unload is ignored. A name with no valid loaded scene is only
        /// logged and never enters the waiting list.
        /// </summary>
        public void unloadScene(string sceneName)
        {
            if (!_waitingUnloadedScenes.Contains(sceneName))
            {
                if (SceneManager.GetSceneByName(sceneName).IsValid())
                {
                    _waitingUnloadedScenes.Add(sceneName);
                    SceneManager.UnloadSceneAsync(sceneName);
                }
                else
                {
                    _log.LogFormat(LogTag, "Couldn't unload scene {0}. Scene is invalid!", sceneName);
                }
            }
        }

        public IList<string> getAllScenes()
        {
            int sceneCount = SceneManager.sceneCount;
            string[] sceneNames = new string[sceneCount];
            for (int i = 0; i < sceneCount; i++) 
            {
                Scene scene = SceneManager.GetSceneAt(i);
                sceneNames[i] = scene.name;
            }
            return sceneNames;
        }

        /// <summary>
        /// With onNextUpdate the coroutine waits one frame, because a scene started with LoadScene
        /// finishes loading only on the next frame and cannot be made active before then.
        /// </summary>
        public void setActiveScene( string sceneName, bool onNextUpdate = true )
        {
            _homeThreadHelper.executeCoroutine( setActiveSceneCoroutine( sceneName, onNextUpdate ) );
        }

        private IEnumerator setActiveSceneCoroutine( string sceneName, bool onNextUpdate )
        {
            if (onNextUpdate)
            {
                yield return null;
            }
            Scene activeScene = SceneManager.GetSceneByName(sceneName);
            SceneManager.SetActiveScene(activeScene);
        }

        /// <summary>
        /// An empty list calls onDone at once. Otherwise the wait is queued and checked
        /// immediately, so scenes that are already loaded complete synchronously.
        /// </summary>
        public void waitForScenes(IList<string> sceneNames, Action onDone)
        {
            if (sceneNames.Count == 0)
            {
                onDone();
                return;
            }

            _waitingLoadedList.Add(new SceneLoadedContex
            {
                sceneNames = sceneNames,
                onReady = onDone
            });

            processSceneLoaded();
        }

        void sceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if (_waitingLoadedList == null ||
                _waitingLoadedList.Count == 0)
            {
                return;
            }

            processSceneLoaded();
        }

        void sceneUnloaded(Scene unloadedScenes)
        {
            _waitingUnloadedScenes.Remove(unloadedScenes.name);
        }

        void processSceneLoaded()
        {
            IList<string> scenes = getAllScenes();
            // Walks backwards so RemoveAt does not shift entries not yet visited. The bounds check
            // covers onReady callbacks that shrink the list by reentering this method.
            for (int i = _waitingLoadedList.Count - 1; i >= 0; --i)
            {
                if (i < _waitingLoadedList.Count && checkSceneLoaded(scenes, _waitingLoadedList[i].sceneNames))
                {
                    SceneLoadedContex ready = _waitingLoadedList[i];
                    _waitingLoadedList.RemoveAt(i);
                    ready.onReady();
                }
            }
        }

        /// <summary>
        /// Every requested name must be present and match exactly; an empty request counts as
        /// loaded.
        /// </summary>
        bool checkSceneLoaded(IList<string> currentLoadedScenes, IList<string> waitForLoad)
        {
            for (int i = 0; i < waitForLoad.Count; ++i)
            {
                if (!currentLoadedScenes.Contains(waitForLoad[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
