using Game.Cameras;
using UnityEngine;

/// <summary>
/// The sea map's camera: one finger drags the look target over the plane (with inertia), two pinch the field of view;
/// the target stays inside CameraBounds.
/// </summary>
public class PlaneCameraController : CameraController
{
    /// <summary>
    /// How far left of the target the camera looks when the target is to stand right of centre.
    /// </summary>
    public float RightZoomedShift = 5f;

    public static PlaneCameraController instance
    {
        get { return Game.SceneObjects.SceneObjectInstance<PlaneCameraController>.instance; }
    }

    protected override Vector3 CalculateOffset()
    {
        return LookAtTarget.TransformPoint(LocalOffset) - LookAtTarget.position;
    }

    protected override void RefreshCamera(float zoomDistanceDelta = 0f)
    {
        if (_dragType == DragType.Pinch && _pinchTouches.Count > 1 && _pinchStartDist > 0)
        {
            var distance = Vector3.Distance(GetPlanePos(_pinchTouches[0].position), GetPlanePos(_pinchTouches[1].position));
            if (distance > 0)
            {
                TargetCamera.fieldOfView = Mathf.Clamp(_pinchStartFov * _pinchStartDist / distance, FovMinMaxDefault.x, FovMinMaxDefault.y);
                ChangeAdditionalFOV(TargetCamera.fieldOfView);
            }
        }
        TargetCamera.transform.position = LookAtTarget.position + CalculateOffset();
    }

    protected override Vector3 GetPlanePos(Vector2 screenPos)
    {
        var ray = TargetCamera.ScreenPointToRay(screenPos);
        var height = Plane == null ? 0f : Plane.position.y;
        if (Mathf.Abs(ray.direction.y) < 1e-5f)
        {
            return ray.origin;
        }
        return ray.GetPoint((height - ray.origin.y) / ray.direction.y);
    }

    /// <summary>
    /// Only Zoom takes the field of view from newPosition.w; the other anchors get a map object's position (w 0)
    /// and keep the current field of view.
    /// </summary>
    public override void animateChangePosition(Data.Position4D newPosition, float time = 1f, System.Action onAnimateComplete = null, TargetScreenPosition anchor = TargetScreenPosition.Center)
    {
        var fov = anchor == TargetScreenPosition.Zoom ? newPosition.w : TargetCamera.fieldOfView;
        var target = anchor == TargetScreenPosition.RightZoomed
            ? new Data.Position4D(newPosition.x - RightZoomedShift, newPosition.y, newPosition.z, fov)
            : new Data.Position4D(newPosition.x, newPosition.y, newPosition.z, fov);
        _onAnimateTranslateComplete = onAnimateComplete;
        cameraAnimated = true;
        StartCoroutine(startTweenWithDelay(time, target, false));
    }

    void LateUpdate()
    {
        if (!isCameraUpdateEnabled || isCameraAnimated || LookAtTarget == null || TargetCamera == null)
        {
            return;
        }

        if (_dragType != DragType.Pinch && _velocity.sqrMagnitude > INERTIA_VELOCITY_TRESHOLD * INERTIA_VELOCITY_TRESHOLD)
        {
            LookAtTarget.position = clamp(LookAtTarget.position + _velocity);
            _velocity = Inertia && _dragType == DragType.None ? _velocity * (1f - DecelerationRate) : Vector3.zero;
        }
        RefreshCamera();
    }

    private Vector3 clamp(Vector3 position)
    {
        if (CameraBounds.size == Vector3.zero)
        {
            return position;
        }
        var min = CameraBounds.min + transform.position;
        var max = CameraBounds.max + transform.position;
        return new Vector3(Mathf.Clamp(position.x, min.x, max.x), position.y, Mathf.Clamp(position.z, min.z, max.z));
    }
}
