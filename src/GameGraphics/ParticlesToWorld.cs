using UnityEngine;

namespace GameGraphics
{
    /// <summary>
    /// Marks the part of an effect that is taken out into the world to play on its own (e.g.
    /// splashes left behind); once taken out it removes itself when its particles are done.
    /// </summary>
    public class ParticlesToWorld : MonoBehaviour
    {
        private ParticleSystem _particles;

        private void Awake()
        {
            _particles = GetComponent<ParticleSystem>();
        }

        private void LateUpdate()
        {
            if (transform.parent == null && _particles != null && !_particles.isPlaying)
                Destroy(gameObject);
        }
    }
}
