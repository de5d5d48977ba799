using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Platform.App
{
    /// <summary>
    /// Carried by the first scene: keeps itself, adds the kept parts no scene brings (the scheduler
    /// ticks, the event system, the bundle holder, the global canvas, the screen fader), runs the [InitOnFirstStartHomeThread] methods and
    /// turns the player's pause and quit messages into the life-cycle attribute handlers.
    /// </summary>
    public class ApplicationRunner : MonoBehaviour
    {
        private bool _suspended;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            gameObject.AddComponent<GameSchedulerHelper>();
            gameObject.AddComponent<EventSystem>();
            gameObject.AddComponent<ResourceManagerGameObject>();
            // The first scene's global canvas (the GUI root), kept across scenes. Its stats panel reads the
            // player, so it starts with the player's game and then hides itself by the top_panel flag.
            var canvas = Instantiate(Resources.Load<GameGUI.GUICanvasGlobalContainer>("GlobalCanvas"));
            canvas.name = "GlobalCanvas";
            canvas.statsPanel.gameObject.SetActive(false);
            TheGame.ioc.getClass<Core.IEventDispatcher>().addEventListener(Core.GlobalEventsName.GameStart, _ => canvas.statsPanel.gameObject.SetActive(true));
            // Kept until the permanent scene loads, which then holds it, so the scene lookups find the windows.
            DontDestroyOnLoad(canvas.gameObject);
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> keep = null;
            keep = (scene, mode) =>
            {
                if (scene.name != PermanentGameObjects.PermanentGO) return;
                SceneManager.sceneLoaded -= keep;
                SceneManager.MoveGameObjectToScene(canvas.gameObject, scene);
            };
            SceneManager.sceneLoaded += keep;
            DontDestroyOnLoad(Instantiate(Resources.Load<FadePanel>("FadePanel")).gameObject);
            ReflectionUtility.executeAllStaticWithAttribute<InitOnFirstStartHomeThreadAttribute>();
        }

        void OnApplicationPause(bool paused)
        {
            // A resume is only sent after a suspend.
            if (paused == _suspended) return;
            _suspended = paused;
            if (paused)
                ReflectionUtility.executeAllStaticWithAttribute<onApplicationSuspendAttribute>();
            else
                ReflectionUtility.executeAllStaticWithAttribute<OnApplicationResumeAttribute>();
        }

        void OnApplicationQuit()
        {
            ReflectionUtility.executeAllStaticWithAttribute<OnQuitAttribute>();
        }
    }
}
