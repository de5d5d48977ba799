/*
 * Sways this transform and the scene object named Skybox with two sine waves: an x-position offset
 * and a z-rotation offset around the poses captured in Start. The skybox gets the same x offset
 * but tilts the opposite way. When the component is destroyed, the skybox returns to its captured
 * pose; this transform is not restored.
 */
using Platform;
using UnityEngine;

namespace Game.Cameras
{
    public class CameraPitching : MonoBehaviour
    {
        public float xPositionPitch = 0.02f;
        public float xPositionTemp = 6;
        public float zRotationPitch = 0.6f;
        public float zRotationTemp = 9;
        private float _deltaTimePositionX;
        private float _deltaTimeRotation;
        private Vector3 _startPosition;
        private Vector3 _startRotation;
        private Transform _skybox;
        private Vector3 _startPositionSkybox;
        private Vector3 _startRotationSkybox;

        private void Start()
        {
            _startPosition = transform.localPosition;
            _startRotation = transform.localEulerAngles;

            // Start needs an object named Skybox in the scene; its pose is stored both for the
            // sway and for the restore in OnDestroy.
            _skybox = SceneUtils.objectByName<Transform>("Skybox");
            _startPositionSkybox = _skybox.localPosition;
            _startRotationSkybox = _skybox.localEulerAngles;
        }

        private void OnDestroy()
        {
            if (_skybox != null)
            {
                changePositionX(_skybox, _startPositionSkybox, 0);
                changeRotation(_skybox, _startRotationSkybox, 0);
            }
        }

        private void Update()
        {
            _deltaTimePositionX += Time.deltaTime;
            _deltaTimeRotation += Time.deltaTime;

            // Each Temp value is a period in seconds and each Pitch value an amplitude: with
            // xPositionTemp 6 and xPositionPitch 0.02, the offset at 1.5 s is sin(90°) · 0.02 =
            // 0.02.
            float valuePositionX = Mathf.Sin(_deltaTimePositionX*360/xPositionTemp*Mathf.Deg2Rad)*xPositionPitch;
            float valueRotation = Mathf.Sin(_deltaTimeRotation*360/zRotationTemp*Mathf.Deg2Rad)*zRotationPitch;

            changePositionX(transform, _startPosition, valuePositionX);
            changeRotation(transform, _startRotation, valueRotation);

            changePositionX(_skybox, _startPositionSkybox, valuePositionX);
            changeRotation(_skybox, _startRotationSkybox, -valueRotation);

            // Wrapping each timer after one full period keeps it small; the sine is close to zero
            // there, so the sway continues smoothly.
            if (_deltaTimePositionX >= xPositionTemp)
            {
                _deltaTimePositionX = 0;
            }

            if (_deltaTimeRotation >= zRotationTemp)
            {
                _deltaTimeRotation = 0;
            }
        }


        private void changePositionX(Transform target, Vector3 start, float xDelta)
        {
            target.localPosition = new Vector3(start.x + xDelta, start.y, start.z);
        }

        private void changeRotation(Transform target, Vector3 start, float zDelta)
        {
            target.localRotation = Quaternion.Euler(new Vector3(start.x, start.y, start.z + zDelta));
        }
    }
}
