using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// Keeps a ship on the sea: it stands at the target sea position (x, z) with the target yaw,
    /// on the ocean's surface, rolling and heaving gently.
    /// </summary>
    public class Buoyancy : MonoBehaviour
    {
        [SerializeField] private float _heave = 0.1f;
        [SerializeField] private float _roll = 2f;
        [SerializeField] private float _period = 4f;

        public float TargetYaw;
        public Vector2 TargetOceanPos;

        private float _waterLevel;

        private void Awake()
        {
            TargetYaw = transform.eulerAngles.y;
            TargetOceanPos = new Vector2(transform.position.x, transform.position.z);
            _waterLevel = transform.position.y;
        }

        private void Start()
        {
            var ocean = FindObjectOfType<PlaneOcean>();
            if (ocean != null)
                _waterLevel = ocean.transform.position.y;
        }

        private void LateUpdate()
        {
            var wave = Mathf.Sin(Time.time * 2f * Mathf.PI / _period);
            transform.position = new Vector3(TargetOceanPos.x, _waterLevel + _heave * wave, TargetOceanPos.y);
            transform.rotation = Quaternion.Euler(0f, TargetYaw, _roll * wave);
        }
    }
}
