using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// The plane particles collide with: it lies flat on the sea surface under the effect.
    /// </summary>
    public class ParticlesCollisionPlaneController : MonoBehaviour
    {
        [SerializeField] private float _height;

        public void updatePosition()
        {
            var ocean = FindObjectOfType<PlaneOcean>();
            var height = ocean != null ? ocean.transform.position.y : _height;
            var position = transform.position;
            transform.position = new Vector3(position.x, height, position.z);
            transform.rotation = Quaternion.identity;
        }
    }
}
