using System;
using UnityEngine;

namespace Game.Sequences
{
	/// <summary>
	/// Runs the battle's cutscene shots each frame. Every shot starts from the camera place the
	/// battle began with, unless retainCameraPosition keeps where the last shot left it.
	/// </summary>
	public class CutscenePlayer : MonoBehaviour
	{
		public event Action<float> onUpdate;
		public bool retainCameraPosition;

		private Vector3? _cameraPosition;
		private Quaternion _cameraRotation;

		public void startShot()
		{
			Camera camera = Camera.main;
			if (camera == null)
				return;
			if (!_cameraPosition.HasValue)
			{
				_cameraPosition = camera.transform.position;
				_cameraRotation = camera.transform.rotation;
			}
			else if (!retainCameraPosition)
			{
				camera.transform.position = _cameraPosition.Value;
				camera.transform.rotation = _cameraRotation;
			}
		}

		private void Update()
		{
			if (onUpdate != null)
				onUpdate(Time.deltaTime);
		}
	}
}
