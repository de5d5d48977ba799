using System;
using Data;

namespace Game.Cameras
{
    /// <summary>
    /// Where a target ends up on screen when the camera moves to it.
    /// </summary>
    public enum TargetScreenPosition
    {
        Center,
        Zoom,
        RightZoomed
    }

    public interface IPlayerCamera
    {
        void animateChangePosition(Position4D newPosition, float time = 1f, Action onAnimateComplete = null, TargetScreenPosition anchor = TargetScreenPosition.Center);
        void setPosition(Position4D position);
        Position4D getPosition();
    }
}
