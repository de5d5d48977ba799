/*
 * Particle playback contract: play world particles by path or by instance under a parent with
 * optional offsets and rotation, play UI particles under a RectTransform, and stop or destroy one
 * particle, all under a parent, or all.
 */
using UnityEngine;

namespace Game
{
    public interface IParticlePlayer
    {
        /// <summary>
        /// The offsets are nullable Vector3, so null means no offset was given.
        /// </summary>
        ParticleSystem playParticle(string particlePath, Transform parent, 
            Vector3? offsetPosition = null, Vector3? offsetRotation = null,
            bool isRotate = false);

        ParticleSystem playParticle(ParticleSystem particle, Transform parent,
            Vector3? offsetPosition = null, Vector3? offsetRotation = null,
            bool isRotate = false);

        /// <summary>
        /// Here oneScale has a default, but in the GameObject overload it does not.
        /// </summary>
        ParticleSystem playUIParticle(string resoursesPath, RectTransform parent, bool oneScale = false);

        ParticleSystem playUIParticle(GameObject particle, RectTransform parent, bool oneScale);

        void stopParticle(ParticleSystem particle);

        void stopAllParticles(Transform parent);

        void stopAllParticles();

        void destroyParticle(ParticleSystem particle);

        void destroyAllParticles();
    }
}
