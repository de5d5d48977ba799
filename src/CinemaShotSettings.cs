/*
 * Sets a cutscene shot's camera field of view and, in the editor, copies camera FOV edits back
 * into cameraFov. The sibling CinemaShot's trigger and end events toggle _triggered, which gates
 * the Update watcher. setCameraProperties reuses the FOV held in the static storedFovValue, which
 * every instance shares, unless the camera has drifted from it.
 */
using System;
using CinemaDirector;
using UnityEngine;

[RequireComponent(typeof(CinemaShot))]
[ExecuteInEditMode]
public class CinemaShotSettings : MonoBehaviour
{
    private const float FOVRandom = 2.25f;

	public float cameraFov = 52;
	public bool isNearDOF;
	public bool cameraWatcher;

	private bool _triggered;
	private float _camFOVValue;
	private CinemaShot _shot;
	private static float storedFovValue;

	private CinemaShot shot
	{
		get
		{
			if (_shot == null)
			{
				_shot = GetComponent<CinemaShot>();
			}
			return _shot;
		}
	}

    private Camera  shotCamera
    {
        get { return _shot.shotCamera; }
    }

	private void Awake()
	{
		shot.onTrigger += onTriggered;
		shot.onEnd += onEnded;
		// Watching runs only outside play mode, so FOV tweaks made while authoring a cutscene land
		// in cameraFov.
		cameraWatcher = !Application.isPlaying;
	}

	private void Update()
	{
		if (cameraWatcher)
		{
			if (shotCamera != null)
			{
				if (_triggered)
				{
					if (shotCamera.fieldOfView != _camFOVValue)
					{
						_camFOVValue = shotCamera.fieldOfView;
						fovIsChanged(_camFOVValue);
					}
				}
			}
		}
	}

	private void onTriggered(CinemaShot shot)
	{
		if (!_triggered)
		{
			_triggered = true;
		}
	}

	private void onEnded(CinemaShot shot)
	{
		_triggered = false;
	}

    public void setCameraProperties()
    {
        if (shotCamera == null)
            return;
        // FOV values handler
        if (shotCamera.fieldOfView < storedFovValue - (FOVRandom + 0.5f) || shotCamera.fieldOfView > storedFovValue + (FOVRandom + 0.5f))
        {
            // With cameraFov 52 this gives a value from 49.75 to 52; results at or below 15 become
            // 15.
            float tmpFOV = UnityEngine.Random.Range(cameraFov, cameraFov - FOVRandom);
            if (tmpFOV > 15)
            {
                shotCamera.fieldOfView = tmpFOV;
            }
            else
            {
                shotCamera.fieldOfView = 15;
            }
            storedFovValue = shotCamera.fieldOfView;
        }
        else
        {
            shotCamera.fieldOfView = storedFovValue;
        }
		var camProtector = shotCamera.GetComponent<ProtectCameraFromWallClip>();
	    if (camProtector != null)
	    {
		    camProtector.Reset();
	    }
	}

	private void fovIsChanged(float newFOV)
	{
		CinemaShot currentShot = getCurrentShot();
		if (currentShot != null)
		{
			cameraFov = newFOV;
		}
	}

	private CinemaShot getCurrentShot()
	{
		var shots = transform.GetComponentsInChildren<CinemaShot>(true);
	    // Returns the first shot, inactive ones included, whose [Firetime, Firetime + Duration)
	    // window holds the cutscene's running time, or null when none does.
	    return Array.Find(shots, shot => shot.Cutscene.RunningTime >= shot.Firetime && shot.Cutscene.RunningTime < shot.Firetime + shot.Duration);
	}
}
