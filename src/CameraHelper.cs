using UnityEngine;

public static class CameraHelper
{
    /// <summary>
    /// The camera tagged MainCamera, or else the camera the game's camera controller drives.
    /// </summary>
    public static Camera getMainCamera()
    {
        var camera = Camera.main;
        if (camera != null)
            return camera;
        var controller = Object.FindObjectOfType<CameraController>();
        return controller != null ? controller.GetComponent<Camera>() : null;
    }
}
