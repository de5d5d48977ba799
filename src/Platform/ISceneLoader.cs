/*
 * Declares scene handling: additive loading, unloading, listing, and choosing the active scene
 * with an onNextUpdate flag that defaults to true. It also covers light probe cleanup and waiting
 * on named scenes with a completion callback.
 */
using System;
using System.Collections.Generic;

namespace Platform {
    public interface ISceneLoader {
        bool isAllWaitingScenesUnloaded { get; }
        void cleanLightProbes();
        void loadSceneAdditive(string sceneName);
        void unloadScene(string sceneName);
        IList<string> getAllScenes();
        void setActiveScene(string sceneName, bool onNextUpdate = true);
        void waitForScenes(IList<string> sceneNames, Action onDone);
    }
}
