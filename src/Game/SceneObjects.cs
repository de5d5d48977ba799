/*
 * Gives static, lazily cached access to objects in the loaded scene. Named RectTransforms are
 * looked up with SceneUtils.objectByName, and components are looked up by type through
 * SceneObjectInstance<T>. Each accessor searches only while its cache is null and otherwise
 * returns the stored reference. The typed accessors such as TransPanel add no members and read the
 * static cache of their generic base. StatsPanel is reached through the global canvas container
 * rather than searched for directly.
 */
using Core;
using Platform;
using UnityEngine;
using Game.Cameras;

namespace Game
{
    public class SceneObjects : ISceneObjects
    {
        private const string playerTag = "Player";

        /// <summary>
        /// The lookup runs on the first read and again whenever the cached RectTransform compares
        /// equal to null, which for a Unity object includes one that has been destroyed. After a
        /// scene reload the object is therefore found again.
        /// </summary>
        public static class ShipBattleState
        {
            private const string _objectName = "CurrentState";
            private static RectTransform _instance;

            public static bool isActive;

            public static RectTransform instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = SceneUtils.objectByName<RectTransform>(_objectName);
                    }
                    return _instance;
                }
            }
        }
        
        /// <summary>
        /// Uses the same lazy lookup as ShipBattleState, keyed on the "ChatButton" object name.
        /// </summary>
        public static class ChatButton
        {
            private const string _objectName = "ChatButton";
            private static RectTransform _instance;

            public static bool isActive;

            public static RectTransform instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = SceneUtils.objectByName<RectTransform>(_objectName);
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Uses the same lazy lookup, keyed on the "ClanWarButton" object name.
        /// </summary>
        public static class ClanWarButton
        {
            private const string _objectName = "ClanWarButton";
            private static RectTransform _instance;

            public static bool isActive;

            public static RectTransform instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = SceneUtils.objectByName<RectTransform>(_objectName);
                    }
                    return _instance;
                }
            }
        }
        
        /// <summary>
        /// Reads the same SceneObjectInstance&lt;PlaneCameraController&gt; cache as the
        /// PlayerCamera accessor, so both always yield the same controller.
        /// </summary>
        public Game.Cameras.IPlayerCamera playerCamera { get { return SceneObjectInstance<PlaneCameraController>.instance; } }

        /// <summary>
        /// Finds one GameObject carrying the tag and returns its T component. The result is null
        /// when no tagged object exists or when the object has no T.
        /// </summary>
        private T objectOfType<T>(string tagName) where T : Component
        {
            var obj = GameObject.FindWithTag(tagName);
            return obj != null ? obj.GetComponent<T>() : null;
        }

        //Object Accessors \/

        public class SceneObjectInstance<T> where T : Component
        {
            /// <summary>
            /// Each closed type T has its own static field, so all subclasses built on the same
            /// SceneObjectInstance&lt;T&gt; share this one cache.
            /// </summary>
            private static T _instance;

            public static T instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = SceneUtils.objectOfType<T>();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// TransPanel.instance resolves to the inherited static member, so it reads and fills the
        /// SceneObjectInstance&lt;TransitionPanel&gt; cache.
        /// </summary>
        public class TransPanel : SceneObjectInstance<GameGUI.Panels.Transition.TransitionPanel>
        { /* pass */ }

        public class ShipBattlePanel : SceneObjectInstance<GameGUI.ShipBattlePanel>
        { /* pass */ } //Ship battle panel

        public class MapInput : SceneObjectInstance<GlobalMapInputHandler>
        { /* pass */ } //Map input

        public class ImageEffects : SceneObjectInstance<global::ImageEffects>
        { /* pass */ } //ImageEffects

        public class PlayerCamera : SceneObjectInstance<PlaneCameraController>
        { /* pass */ } //Player camera

        public class ShipCamera : SceneObjectInstance<ShipCameraController>
        { /* pass */ } //Ship camera

        public class StatsPanel
        {
            private static GameGUI.StatsPanel _instance;
            public static GameGUI.StatsPanel instance
            {
                get
                {
                    if (_instance == null)
                    {
                        // The global canvas container must be present, or this member access fails
                        // on null. The panel reference is cached on its own and is not re-read
                        // from the container while it is non-null.
                        _instance = SceneObjectInstance<GameGUI.GUICanvasGlobalContainer>.instance.statsPanel;
                    }
                    return _instance;
                }
            }
        }

        public class GlobalCanvas : SceneObjectInstance<GameGUI.GUICanvasGlobalContainer>
        { /* pass */ } //Global canvas

        public class Animators : SceneObjectInstance<GameGUI.Animations.AnimatorController>
        { /* pass */ } //Animators

        public class RegionPresenter : SceneObjectInstance<Game.Mission.RegionPresenter>
        { /* pass */ } //Region presenter

        /// <summary>
        /// Has the same lazy named lookup as the button holders, but no isActive flag.
        /// </summary>
        public static class LabelsContainer
        {
            private const string _objectName = "SceneObjectLabels";
            private static RectTransform _instance;

            public static RectTransform instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = SceneUtils.objectByName<RectTransform>(_objectName);
                    }
                    return _instance;
                }
            }
        }
    }
}
