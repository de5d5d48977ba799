/*
 * Base class for a camera that follows a look-at target over a plane. It turns pointer input from
 * GlobalMapInputHandler into drag, pinch and velocity state, and it runs tweened moves between
 * saved positions. Subclasses supply the plane projection, the offset and the refresh; this class
 * tracks the active pointers, the anchor point and the velocity. Animated moves go through
 * startTweenWithDelay, which calls setAnimatedPosition on each tween update and animateComplete at
 * the end, while the cameraAnimated setter blocks and unblocks game input during the transition.
 * Position4D values carry the field of view in w.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Game.Cameras;

public abstract class CameraController : MonoBehaviour, IPlayerCamera
{
    // mode, in which camera works
    public enum MovementType
    {
        Unrestricted,
        Elastic,
        Clamped
    }

    public enum DragType
    {
        None,
        Drag,
        Pinch,
    }

    protected const float INERTIA_VELOCITY_TRESHOLD = 0.01f;

    /// <summary>
    /// Pointers that are currently down, in press order. The first two define a pinch, and
    /// RefreshDragType sets _dragType from their count.
    /// </summary>
    protected readonly List<PointerEventData> _pinchTouches = new List<PointerEventData>();

    /// <summary>
    /// Drag velocity on the plane. OnDrag sets it, and it is zeroed on a press, on a drag below the
    /// threshold and by stopElasticVelocity.
    /// </summary>
    protected Vector3 _velocity;
    /// <summary>
    /// The plane point the gesture is anchored to: the touch point for a drag, or the midpoint of
    /// the two touches for a pinch.
    /// </summary>
    protected Vector3 _anchoredPos;

    /// <summary>
    /// The plane distance between the two pinch touches and the field of view at the moment the
    /// pinch began.
    /// </summary>
    protected float _pinchStartDist;
    protected float _pinchStartFov;
    protected float _zoomVelocity = 0f;
    /// <summary>
    /// Start sets this from the graphics downsample mode: 0.5 for 2x2 and 0.25 for 4x4; any other
    /// mode leaves it at 1.
    /// </summary>
    protected float _inputScale = 1f;
    protected DragType _dragType = DragType.None;

    private bool _isCameraUpdateEnabled = true;
    protected bool _cameraAnimated = false;
    /// <summary>
    /// setPosition sets this flag. If a position was applied before Start runs, Start keeps it
    /// instead of moving the target to the default offset.
    /// </summary>
    private bool _cameraPositionSet;

    protected System.Action _onAnimateTranslateComplete = null;

    /// <summary>
    /// Camera, targeted at LookAtTarget game object
    /// </summary>
    public Camera TargetCamera;

    /// <summary>
    /// Place to roll LookAtTarget on. Supposedly.
    /// </summary>
    [Tooltip("Place to roll LookAtTarget on. Supposedly.")]
    public Transform Plane;

    /// <summary>
    /// TargetCamera follows this position with LocalOffset and rotates to look at it.
    /// </summary>
    [Tooltip("TargetCamera follows this position with LocalOffset and rotates to look at it.")]
    public Transform LookAtTarget;

    /// <summary>
    /// Maximum object y position at which level edge not seen
    /// </summary>
    [Tooltip("Maximum object y position at which level edge not seen")]
    public float LookAtTargetMaxY = 20f;

    /// <summary>
    /// Offset for TargetCamera following LookAtTarget.
    /// </summary>
    [Tooltip("Offset for TargetCamera following LookAtTarget.")]
    public Vector3 LocalOffset;

    /// <summary>
    /// defines camera mode
    /// </summary>
    public MovementType CurrentMovementType;

    /// <summary>
    /// in ratio how cool the returning to the point when overstretching is
    /// </summary>
    [Range(0f, 1f)] public float Elasticity;

    /// <summary>
    /// Use inertia system
    /// </summary>
    public bool Inertia;

    /// <summary>
    /// How much has to pass to enable inertia.
    /// </summary>
    [Tooltip("How much has to pass to enable inertia.")]
    public float InertiaThreshold = 3f;

    /// <summary>
    /// Decelaration for inertia slowing
    /// </summary>
    [Range(.01f, .99f)] public float DecelerationRate = .135f;

    /// <summary>
    /// default camera position when appearing on level
    /// </summary>
    public Vector3 StartCameraOffset;

    /// <summary>
    /// Restrict TargetCamera movement in these bounds.
    /// </summary>
    [Tooltip("Restrict TargetCamera movement in these bounds.")]
    public Bounds CameraBounds;

    /// <summary>
    /// minimum, maximum and default field of view
    /// </summary>
    public Vector3 FovMinMaxDefault = new Vector3(20, 30, 25);

    [Range(0f, 1f)] public float ZoomSensitivity = .5f;
    [Range(0f, 1f)] public float ZoomSensitivityEditor = .01f;

    public GlobalMapInputHandler InputHandler;

    private readonly LazyInjection<IGameEffects> _gameEffects = new LazyInjection<IGameEffects>();
    private readonly LazyInjection<Core.IEventDispatcher> _eventDispatcher = new LazyInjection<Core.IEventDispatcher>();
    protected abstract Vector3 CalculateOffset();
    protected abstract void RefreshCamera(float zoomDistanceDelta = 0f);
    protected abstract Vector3 GetPlanePos(Vector2 screenPos);
    public abstract void animateChangePosition(Data.Position4D newPosition, float time = 1f, System.Action onAnimateComplete = null, TargetScreenPosition anchor = TargetScreenPosition.Center);

    /// <summary>
    /// Setting this also blocks game input with the CameraTransition sender while it is true and
    /// unblocks it when it is false, so every animation has to end by setting it back to false.
    /// </summary>
    protected bool cameraAnimated
    {
        get { return _cameraAnimated; }
        set
        {
            _cameraAnimated = value;
            if(_cameraAnimated)
                _gameEffects.instance.blockInput(true, sender: GameGUI.BlockSender.CameraTransition);
            else
                _gameEffects.instance.unblockInput(GameGUI.BlockSender.CameraTransition);
        }
    }

    /// <summary>
    /// Also true while an iTween component exists on this object, which covers a tween started by
    /// startTweenWithDelay that is still running.
    /// </summary>
    private bool _cameraAnimatedOrTween { get { return cameraAnimated || GetComponent<iTween>() != null; } }
    public bool isCameraAnimated { get { return cameraAnimated; } }

    public bool isCameraUpdateEnabled
    {
        get { return _isCameraUpdateEnabled; }
        set { _isCameraUpdateEnabled = value; }
    }

    protected virtual void ChangeAdditionalFOV(float field) {}
    private void Start()
    {
        if (!_cameraPositionSet)
        {
            LookAtTarget.position = Plane.position + StartCameraOffset; // исходная позиция после загрузки
            TargetCamera.fieldOfView = FovMinMaxDefault.z;
            ChangeAdditionalFOV(TargetCamera.fieldOfView);
        }

        // Assigning false through the property runs the unblock call, which releases any
        // CameraTransition input block when no animation is running.
        if (!_cameraAnimated)
        {
            cameraAnimated = false;
        }
        var qualityManager = TheGame.ioc.getClass<GameGraphics.IQualityManager>(false);
        if (qualityManager != null && qualityManager.settings != null && qualityManager.settings.CurrentSettings != null)
        {
            if (qualityManager.settings.CurrentSettings.GeneralDownsample == GameGraphics.GraphicsSettings.GeneralDownsample.Downsample2x2)
                _inputScale = .5f;
            else if (qualityManager.settings.CurrentSettings.GeneralDownsample == GameGraphics.GraphicsSettings.GeneralDownsample.Downsample4x4)
                _inputScale = .25f;
        }

        // OnDestroy removes these listeners. The zoom-stop event triggers restoreFOV, and a shown
        // dialog cancels the drag velocity.
        _eventDispatcher.instance.addEventListener("interact_with_zoomed_stop", restoreFOV);
        _eventDispatcher.instance.addEventListener("dialog_showed", stopElasticVelocity);
    }

    private void OnDestroy()
    {
        _eventDispatcher.instance.removeEventListener("interact_with_zoomed_stop", restoreFOV);
        _eventDispatcher.instance.removeEventListener("dialog_showed", stopElasticVelocity);
        cameraAnimated = false;
    }

    private void OnEnable()
    {
        if (InputHandler != null)
        {
            // Handlers are attached on enable and detached in OnDisable, so a disabled controller
            // does not react to input.
            InputHandler.Drag += OnDrag;
            InputHandler.Pinch += OnPinch;
            InputHandler.PointerDown += OnPointerDown;
            InputHandler.PointerUp += OnPointerUp;
        }
        else
        {
            Debug.LogError("InputHandler is null");
        }

        // A pointer held across a disable would never report its release, so the list is emptied.
        _pinchTouches.Clear();
    }

    private void OnDisable()
    {
        if (InputHandler != null)
        {
            InputHandler.Drag -= OnDrag;
            InputHandler.Pinch -= OnPinch;
            InputHandler.PointerDown -= OnPointerDown;
            InputHandler.PointerUp -= OnPointerUp;
        }
        _pinchTouches.Clear();
    }

    private void OnPointerDown(PointerEventData obj)
    {
        // Presses are ignored during a camera animation or tween, so those pointers are never
        // tracked.
        if (_cameraAnimatedOrTween)
            return;
        _velocity = Vector3.zero;
        _pinchTouches.Add(obj);
        RefreshDragType();
        switch (_dragType)
        {
            case DragType.Drag:
                _anchoredPos = GetPlanePos(obj.position);
                break;

            // With two or more pointers the pinch uses the first two. The field of view is clamped
            // between FovMinMaxDefault x and y, the anchor moves to the touches' midpoint on the
            // plane, and their distance and the field of view are stored as the pinch start
            // values.
            case DragType.Pinch:
                TargetCamera.fieldOfView = Mathf.Clamp(TargetCamera.fieldOfView, FovMinMaxDefault.x, FovMinMaxDefault.y);
                ChangeAdditionalFOV(TargetCamera.fieldOfView);
                Vector3 pos0 = GetPlanePos(_pinchTouches[0].position);
                Vector3 pos1 = GetPlanePos(_pinchTouches[1].position);
                Vector3 evenPos = (pos0 + pos1) * .5f;
                _anchoredPos = evenPos;
                _pinchStartDist = Vector3.Distance(pos0, pos1);
                _pinchStartFov = TargetCamera.fieldOfView;
                break;
        }
    }

    private void OnPointerUp(PointerEventData obj)
    {
        // Only the first pointer with the released id is removed.
        for (int i = 0; i < _pinchTouches.Count; i++)
        {
            if (_pinchTouches[i].pointerId == obj.pointerId)
            {
                _pinchTouches.RemoveAt(i);
                break;
            }
        }
        RefreshDragType();

        switch (_dragType)
        {
            // When one pointer is left, the anchor moves to that touch so the drag continues from
            // its current spot instead of jumping.
            case DragType.Drag:
                _anchoredPos = GetPlanePos(_pinchTouches[0].position);
                break;
        }
    }

    private void OnDrag(PointerEventData obj)
    {
        // The camera is refreshed on every drag event whatever the drag type; only a one-pointer
        // drag updates the velocity.
        RefreshCamera();
        if (_dragType == DragType.Drag)
        {
            Vector3 newPos = GetPlanePos(obj.position);

            // Velocity is the plane offset from the current touch back to the anchor, kept only
            // when its length exceeds InertiaThreshold: with the default of 3, a delta of length 2
            // gives zero velocity.
            Vector3 theDelta = _anchoredPos - newPos;
            if (theDelta.magnitude > InertiaThreshold)
                _velocity = theDelta;
            else
                _velocity = Vector3.zero;
        }
    }

    private void OnPinch(GlobalMapInputHandler.PinchEventData obj)
    {
        RefreshCamera();
    }

    /// <summary>
    /// Damps an overshoot o by subtracting (1 - e^(-|o/v|)) · v · elasticity · 3, with the sign of
    /// o. For o = 10, v = 10 and elasticity 0.1, the subtracted part is 0.632 · 10 · 0.1 · 3 ≈
    /// 1.90, so it returns about 8.10.
    /// </summary>
    public static float RubberDelta(float overStretching, float viewSize, float elastisity)
    {
        float OUT = (1f - Mathf.Exp(-Mathf.Abs(overStretching / viewSize))) * viewSize * elastisity * 3f * Mathf.Sign(overStretching);
        float NEW = overStretching - OUT;
        return NEW;
    }

    /// <summary>
    /// Maps the pointer count to a mode: 0 gives None, 1 gives Drag, and 2 or more give Pinch.
    /// </summary>
    protected void RefreshDragType()
    {
        if (_pinchTouches.Count == 0)
            _dragType = DragType.None;
        else if (_pinchTouches.Count == 1)
            _dragType = DragType.Drag;
        else
            _dragType = DragType.Pinch;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // CameraBounds is drawn relative to this object's position.
        Gizmos.DrawWireCube(CameraBounds.center + transform.position, CameraBounds.size);
    }

    public void stopElasticVelocity(object dummy = null)
    {
        _velocity = Vector3.zero;
    }

    public void clearChangedPosition()
    {
        // With the saved target gone, restoreFOV does nothing until another tween records a new
        // one.
        _toPosition = null;
    }

    /// <summary>
    /// Coroutine for a tweened move. It drops the active pointers and any earlier tween of the same
    /// name, records the current and target positions, and waits one frame. It then tweens a
    /// progress value from 0 to 1, which iTween sends by name to setAnimatedPosition and, at the
    /// end, to animateComplete. Because timescale is ignored, the tween keeps running when the game
    /// is paused or slowed.
    /// </summary>
    protected System.Collections.IEnumerator startTweenWithDelay(float time, Data.Position4D toPosition, bool clearSavedPosition)
    {
        _pinchTouches.Clear();
        RefreshDragType();
        iTween.StopByName(gameObject, "setAnimatedPositionTween");

        _fromPosition = getPosition();
        _toPosition = toPosition;

        yield return null;

        iTween.ValueTo(gameObject,
            iTween.Hash
            (
                "from", 0, "to", 1f, "time", time, "easeType", iTween.EaseType.easeInOutQuad, "name", "setAnimatedPositionTween",
                "onUpdate", "setAnimatedPosition", "onComplete", "animateComplete",
                "ignoreTimescale", true
            )
        );
        // Waits until both the animation flag and the iTween component are gone before clearing
        // the saved target.
        if (clearSavedPosition)
        {
            while (_cameraAnimatedOrTween)
            {
                yield return null;
            }
            clearChangedPosition();
        }
    }

    private void setAnimatedPosition(float currentProgress)
    {
        // Position and field of view are lerped together: at progress 0.5, going from w 20 to w 30
        // gives a field of view of 25.
        Vector3 newCameraPosition = Vector3.Lerp(_fromPosition.toVector(), _toPosition.toVector(), currentProgress);
        float newFov = Mathf.Lerp(_fromPosition.w, _toPosition.w, currentProgress);
        setPosition(newCameraPosition, newFov);
    }

    Data.Position4D _fromPosition;
    Data.Position4D _toPosition;

    private void animateComplete()
    {
        // The completion callback runs once and is cleared before the input block is lifted and
        // the completion event is sent.
        if (_onAnimateTranslateComplete != null)
            _onAnimateTranslateComplete();
        _onAnimateTranslateComplete = null;
        cameraAnimated = false;
        _eventDispatcher.instance.executeEventImmediately("camera_animation_complete");
    }

    public void setPosition(Data.Position4D position)
    {
        // Only this public overload caps the height; the tween path passes its lerped values
        // straight to the private overload.
        setPosition(protectFromLevelEdge(position.toVector()), position.w);
    }

    protected virtual void restoreFOV(object dummy)
    {
        // A missing saved target means there is no tweened move to undo.
        if (_toPosition == null)
            return;

        // Tweens over half a second back to the saved target's position, with the height capped,
        // and to the field of view the last tween started from; the saved target is then cleared.
        var fromPosition = new Data.Position4D(protectFromLevelEdge(_toPosition.toVector()), _fromPosition.w);
        StartCoroutine(startTweenWithDelay(.5f, fromPosition, true));
    }

    protected virtual Vector3 protectFromLevelEdge(Vector3 position)
    {
        // Caps only the height: with LookAtTargetMaxY at 20, a y of 25 becomes 20 while x and z
        // stay the same.
        return position.y <= LookAtTargetMaxY ? position : new Vector3(position.x, LookAtTargetMaxY, position.z);
    }

    private void setPosition(Vector3 position, float fov)
    {
        LookAtTarget.position = position;
        // LocalOffset is applied in the target's local space, so the target's rotation and scale
        // affect it; the camera's own rotation is not set here.
        Vector3 targetCameraPosition = LookAtTarget.TransformPoint(LocalOffset);
        TargetCamera.transform.position = targetCameraPosition;
        TargetCamera.fieldOfView = fov;

        ChangeAdditionalFOV(TargetCamera.fieldOfView);
        _cameraPositionSet = true;
    }

    public Data.Position4D getPosition()
    {
        return new Data.Position4D(LookAtTarget.position, TargetCamera.fieldOfView);
    }
}
