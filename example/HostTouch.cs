// The host's touch on an object (Program's click command), shared with the tests so that they touch as the host does.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class HostTouch
{
    /// <summary>
    /// The press is seen in Input for one frame (frame runs it), then the finger lifts and the click lands.
    /// </summary>
    public static void click(GameObject go, Action frame)
    {
        EngineLoop.PressMouse(0);
        var d = new PointerEventData(EventSystem.current);
        d.pointerPress = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
        frame();
        EngineLoop.ReleaseMouse(0);
        ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerClickHandler);
    }
}
