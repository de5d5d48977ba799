/*
 * Moves the camera onto a scene object found by name, as a quest action. Execute looks the object
 * up across the whole scene. If it is found, Execute creates a CameraFlyWaiter through the IoC
 * container and hands it the action's end callback, the data and the target. If it is not found,
 * Execute logs an error and ends at once. The waiter waits until the game-mode watcher reports an
 * idle moment, then asks the plane camera controller to animate to the target's position, centred
 * on screen. The controller's completion callback ends the action and also disposes the waiter.
 */
using Core;
using GameGUI;
using Platform;
using System;
using Data;
using Game.Cameras;
using UnityEngine;

namespace Game.Quest
{
    [ActionData("camera_fly", "Camera Fly")]
    public class CameraFlyActionData : BaseActionData
    {
        [ActionField("Fly Time:", 1)]
        public float time = 0.5f;

        [ActionField("Object Name:")]
        public string objectName;

        public override QuestActionType actionType
        {
            get
            {
                return QuestActionType.client;
            }
        }
    }

    [Action("camera_fly")]
    public class CameraFlyAction : BaseAction
    {
        public CameraFlyAction(ILog log) : base(log)
        {
        }

        override public void Execute(object actionData)
        {
            base.Execute(actionData);

            var data = (actionData as CameraFlyActionData);
            // The search covers all scene objects, so an unknown name is handled by the else
            // branch below.
            var target = SceneUtils.objectByNameFromAll(data.objectName);
            if (target != null)
            {
                // The waiter gets its constructor dependencies from TheGame.ioc, and init must
                // then be called to pass the per-action state.
                IoCUtility.instantiateWithDependencies<CameraFlyWaiter>(TheGame.ioc)
                   .init(actionEnd, data, target);
            }
            else
            {
                _log.LogErrorFormat(LogTag, "gameObject '{0}' not found", data.objectName);
                // Ending right away keeps the quest from stalling on a target that does not exist.
                actionEnd();
            }
        }
    }

    /// <summary>
    /// Defers the camera move until the game-mode watcher allows it, then runs the move once.
    /// </summary>
    class CameraFlyWaiter : GameModeWatcherInstance
    {
        private ILog _log;
        IGUIManager _guiManager;
        private IGameEffects _gameEffects;
        private Action _onCameraMoveDone;
        private CameraFlyActionData _data;
        private GameObject _target;

        /// <summary>
        /// Priority value reported to the game-mode watcher base class, which decides what it
        /// means.
        /// </summary>
        public override int order
        {
            get
            {
                return 8;
            }
        }

        public CameraFlyWaiter(IGameModeWatcher _gameModeWatcher, ILog _log, IGUIManager _guiManager, IGameEffects _gameEffects)
            : base(_gameModeWatcher)
        {
            this._log = _log;
            this._guiManager = _guiManager;
            this._gameEffects = _gameEffects;
        }

        public void init(Action onCameraMoveDone, CameraFlyActionData data, GameObject target)
        {
            _onCameraMoveDone = onCameraMoveDone;
            _data = data;
            _target = target;
            // Dispose is chained onto the end callback, so the waiter releases itself on both the
            // normal path and the lost-target path.
            _onCameraMoveDone += Dispose;
            // The parameterless base init is called last, so every field is set before watching
            // begins.
            init();
        }

        protected override bool needUpdates()
        {
            return true;
        }

        protected override bool momentCame()
        {
            // The moment counts as come only when the game-mode watcher reports idle.
            return _gameModeWatcher.idleMoment();
        }

        protected override void onMomentCame()
        {
            // A Unity object destroyed during the wait compares equal to null, so this catches a
            // target removed after Execute.
            if (_target == null)
            {
                _log.LogError("CameraFlyController", "_target disappered while I was waiting for my turn ><");
                _onCameraMoveDone();
                return;
            }

            // Explicit conversion from the Unity world position to the Position4D type the camera
            // controller takes.
            Position4D targetPosition = (Position4D)_target.transform.position;


            SceneObjects.SceneObjectInstance<PlaneCameraController>.instance.animateChangePosition(targetPosition, 0.5f, _onCameraMoveDone, TargetScreenPosition.Center);
        }
    }
}
