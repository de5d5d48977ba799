// The host's touch on an object, shared with the tests (which link this file): the press is seen in Input for one
// frame, then the finger lifts and the click lands.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Touch
{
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
