using System.Linq;
using UnityEngine;

public static class CameraHelper
{
    /// <summary>
    /// The camera that draws the scene: the one tagged MainCamera, or else the first active
    /// camera that is not an image effects pass.
    /// </summary>
    public static Camera getMainCamera()
    {
        var main = Camera.main;
        if (main != null)
            return main;
        return Camera.allCameras.FirstOrDefault(camera => camera.GetComponent<ImageEffects>() == null);
    }
}
