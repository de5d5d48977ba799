// The host's touch on an object, shared with the tests (tests/Game.Tests links this file, as it does SceneRoots.cs):
// the press is seen in Input (mouse and touch) for one frame, then the finger lifts and the click lands.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class HostTouch
{
    /// <summary>
    /// Touches go: pointer down, one frame run by frame with the mouse pressed and the finger on the object's place (its
    /// rect's centre, as Input.touches shows it), then pointer up and click.
    /// </summary>
    public static void click(GameObject go, Action frame)
    {
        EngineLoop.PressMouse(0);
        var rect = go.transform as RectTransform;
        var corners = new Vector3[4];
        rect?.GetWorldCorners(corners);
        var d = new PointerEventData(EventSystem.current) { position = (corners[0] + corners[2]) / 2 };
        EngineLoop.SetTouches(new UnityEngine.Touch { position = d.position });
        d.pointerPress = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
        frame();
        EngineLoop.SetTouches();
        EngineLoop.ReleaseMouse(0);
        ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerClickHandler);
    }
}
