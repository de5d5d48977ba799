using System;
using UnityEngine;

/// <summary>
/// The camera of the ship screen (tech tree): zooms to a cabin and reports when it returns to the whole ship.
/// </summary>
public class ShipCameraController : PlaneCameraController
{
    public event Action onRestore;

    protected override void restoreFOV(object dummy)
    {
        base.restoreFOV(dummy);
        if (onRestore != null)
        {
            onRestore();
        }
    }
}
