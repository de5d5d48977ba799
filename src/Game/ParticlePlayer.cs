/*
 * Plays particle prefabs under a given transform by first placing each one in a fresh
 * "ParticleLocator" object that carries the position and rotation offset. Every played system is
 * kept in a list, and a coroutine waits until it has stopped playing and its ParticleAnimator, if
 * present, is no longer marked played. The coroutine then destroys the locator, which takes the
 * particle with it. The stop methods only stop emission. The destroy methods remove a particle
 * from the list and destroy its locator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class ParticlePlayer : IParticlePlayer
	{
		private const string LogTag = "ParticlePlayer";

		public const string ParticleLocatorName = "ParticleLocator";

		private ILog _log;

		private Platform.IResourceManager _resourceManager;

		private IHomeThreadHelper _homeThreadHelper;

		/// <summary>
		/// Systems played through this player that have not yet been destroyed; entries can turn
		/// null in Unity terms if their objects are destroyed elsewhere.
		/// </summary>
		private List<ParticleSystem> _particles = new List<ParticleSystem>();

		public ParticlePlayer(ILog log, Platform.IResourceManager resourceManager, IHomeThreadHelper homeThreadHelper)
		{
			_log = log;
			_resourceManager = resourceManager;
			_homeThreadHelper = homeThreadHelper;
		}

		public ParticleSystem playUIParticle(string resoursesPath, RectTransform parent, bool oneScale = false)
		{
			return playUIParticle(_resourceManager.getResource<GameObject>(resoursesPath), parent, oneScale);
		}

		public ParticleSystem playUIParticle(GameObject particle, RectTransform parent, bool oneScale)
		{
			if (particle == null)
			{
				return null;
			}
			GameObject gameObject = Object.Instantiate(particle);
			// Unless oneScale is set, every child system's start size is multiplied by the parent
			// rect width, so a size of 0.1 under a 500-unit-wide rect becomes 50.
			if (!oneScale)
			{
				ParticleSystem[] componentsInChildren = gameObject.GetComponentsInChildren<ParticleSystem>();
				ParticleSystem[] array = componentsInChildren;
				foreach (ParticleSystem obj in array)
				{
					obj.startSize *= parent.rect.width;
				}
			}
			ParticleSystem component = gameObject.GetComponent<ParticleSystem>();
			return playParticle(component, parent, null, null, false);
		}

		public ParticleSystem playParticle(string particlePath, Transform parent, Vector3? offsetPosition = default(Vector3?), Vector3? offsetRotation = default(Vector3?), bool isRotate = false)
		{
			GameObject resource = _resourceManager.getResource<GameObject>(particlePath);
			if (resource == null)
			{
				return null;
			}
			GameObject gameObject = Object.Instantiate(resource);
			ParticleSystem component = gameObject.GetComponent<ParticleSystem>();
			return playParticle(component, parent, offsetPosition, offsetRotation, isRotate);
		}

		public ParticleSystem playParticle(ParticleSystem particle, Transform parent, Vector3? offsetPosition = default(Vector3?), Vector3? offsetRotation = default(Vector3?), bool isRotate = false)
		{
			if (particle == null)
			{
				_log.LogError("ParticlePlayer", "Particle not set");
				return null;
			}
			// Missing offsets become zero vectors so the locator sits exactly at the parent.
			offsetPosition = offsetPosition.GetValueOrDefault();
			offsetRotation = offsetRotation.GetValueOrDefault();
			Transform transform = createLocator(parent, offsetPosition.Value, offsetRotation.Value);
			// The prefab's world position and overall scale are read before reparenting and then
			// used as local values under the locator, so they become offsets from it.
			Vector3 position = particle.transform.position;
			Vector3 lossyScale = particle.transform.lossyScale;
			Vector3 localEulerAngles = particle.transform.localEulerAngles;
			particle.transform.SetParent(transform);
			particle.transform.localPosition = position;
			particle.transform.localScale = lossyScale;
			if (isRotate)
			{
				particle.transform.localEulerAngles = Vector3.zero;
			}
			else
			{
				particle.transform.localEulerAngles = localEulerAngles;
			}
			_particles.Add(particle);
			GameGraphics.ParticlesToWorld componentInChildren = particle.gameObject.GetComponentInChildren<GameGraphics.ParticlesToWorld>();
			// Outside play mode the ParticlesToWorld child stays attached and is not started here.
			if (Application.isPlaying && componentInChildren != null)
			{
				// Moved to the scene root so it no longer follows the locator, with its collision
				// plane repositioned before it starts.
				componentInChildren.transform.SetParent(null);
				GameGraphics.ParticlesCollisionPlaneController componentInChildren2 = componentInChildren.GetComponentInChildren<GameGraphics.ParticlesCollisionPlaneController>();
				if (componentInChildren2 != null)
				{
					componentInChildren2.updatePosition();
				}
				componentInChildren.GetComponent<ParticleSystem>().Play(true);
			}
			particle.Play();
			_homeThreadHelper.executeCoroutine(particleWatcher(particle, transform));
			return particle;
		}

		public void stopParticle(ParticleSystem particle)
		{
			if (particle != null)
			{
				particle.Stop();
				ParticleAnimator component = particle.GetComponent<ParticleAnimator>();
				if (component != null)
				{
					component.stop();
				}
			}
		}

		public void stopAllParticles()
		{
			for (int i = 0; i < _particles.Count; i++)
			{
				stopParticle(_particles[i]);
			}
		}

		public void stopAllParticles(Transform parent)
		{
			for (int i = 0; i < _particles.Count; i++)
			{
				ParticleSystem particleSystem = _particles[i];
				if (!(particleSystem == null))
				{
					Transform parent2 = particleSystem.transform.parent;
					// Compares the grandparent because each tracked system sits one level below
					// its locator, which sits under the caller's transform.
					if (parent2.parent == parent)
					{
						stopParticle(particleSystem);
					}
				}
			}
		}

		public void destroyParticle(ParticleSystem particle)
		{
			if (particle != null)
			{
				_particles.Remove(particle);
				// Destroys the locator rather than the particle object, which removes the particle
				// together with it.
				GameObject gameObject = particle.transform.parent.gameObject;
				if (Application.isPlaying)
				{
					Object.Destroy(gameObject);
				}
				else
				{
					Object.DestroyImmediate(gameObject);
				}
			}
		}

		public void destroyAllParticles()
		{
			// Walks backwards because destroyParticle removes the entry from the same list.
			for (int num = _particles.Count - 1; num >= 0; num--)
			{
				destroyParticle(_particles[num]);
			}
		}

		private Transform createLocator(Transform parent, Vector3 offsetPosition, Vector3 offsetRotation)
		{
			GameObject gameObject = new GameObject("ParticleLocator");
			Transform transform = gameObject.transform;
			transform.SetParent(parent);
			transform.localScale = Vector3.one;
			transform.localPosition = offsetPosition;
			transform.localEulerAngles = offsetRotation;
			return transform;
		}

		private IEnumerator particleWatcher(ParticleSystem particle, Transform locator)
		{
			if (!(particle == null))
			{
				ParticleAnimator animator = particle.GetComponent<ParticleAnimator>();
				// Also waits while a ParticleAnimator reports isPlayed, because in that mode the
				// system is advanced by manual simulation.
				while (particle != null && (particle.isPlaying || (animator != null && animator.isPlayed)))
				{
					yield return null;
				}
				// In edit mode finished particles are left in place.
				if (Application.isPlaying)
				{
					destroyParticle(particle);
				}
			}
		}
	}
}
