// Plug-in stand-in (stubs/Plugins/StandardAssets): ProtectCameraFromWallClip from Unity's standard
// assets. There are no walls to clip here, so the camera always keeps its distance.
using UnityEngine;

public class ProtectCameraFromWallClip : MonoBehaviour {
    /// <summary>Returns the camera to its original distance, which it never leaves here.</summary>
    public void Reset() {
    }
}
