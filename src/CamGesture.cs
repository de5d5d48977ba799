/*
 * Copies the main camera's position, rotation and field of view onto this object's Camera every
 * frame, also in edit mode, and caches the Camera lazily.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CamGesture : MonoBehaviour
{
	private Camera _cam = null;
	private Camera cam {
		get{
			if(_cam == null)
			{
				_cam = GetComponent<Camera>();
			}
			return _cam;
		}
	}

	
	void Update() {
		Camera mainCam = Camera.main;
		if(mainCam != null)
		{
			transform.position = mainCam.transform.position; 
			transform.rotation = mainCam.transform.rotation; 
			cam.fieldOfView = mainCam.fieldOfView; 
		}
	}
}
