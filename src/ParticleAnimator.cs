/*
 * Starts a particle system after a random delay and, when ignoreTimeScale is set, advances it by
 * hand each frame with unscaled time so it keeps running while the game's time scale is slowed or
 * zero. It can also divide start sizes by the grandparent's x scale to cancel that scaling.
 * ParticlePlayer reads isPlayed to decide when a particle has finished.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
[ExecuteInEditMode]
public class ParticleAnimator : MonoBehaviour
{
	private class ParticleData
	{
		public ParticleSystem particle;

		public float initialSize;
	}

	public bool resize;

	public float minDelay;

	public float maxDelay;

	/// <summary>
	/// Filled lazily with every child system, inactive ones included, and their start sizes as
	/// first read, so resizing always starts from the original values.
	/// </summary>
	private List<ParticleData> _particles;

	private ParticleSystem _particle;

	private IScheduler _scheduler;

	public bool ignoreTimeScale = true;

	private List<ParticleData> particles
	{
		get
		{
			if (_particles == null)
			{
				_particles = new List<ParticleData>();
				ParticleSystem[] componentsInChildren = base.gameObject.GetComponentsInChildren<ParticleSystem>(true);
				ParticleSystem[] array = componentsInChildren;
				foreach (ParticleSystem particleSystem in array)
				{
					_particles.Add(new ParticleData
					{
						particle = particleSystem,
						initialSize = particleSystem.startSize
					});
				}
			}
			return _particles;
		}
	}

	private ParticleSystem particle
	{
		get
		{
			if (_particle == null)
			{
				_particle = GetComponent<ParticleSystem>();
			}
			return _particle;
		}
	}

	public bool isPlayed { get; private set; }

	private void Awake()
	{
		_scheduler = TheGame.ioc.getClass<IScheduler>();
	}

	private void Start()
	{
		// The delay is a random number of seconds between minDelay and maxDelay, converted to
		// milliseconds for the scheduler.
		_scheduler.schedule((int)(UnityEngine.Random.Range(minDelay, maxDelay) * 1000f), playParticle);
		// Example: an initial size of 2 under a grandparent with x scale 4 becomes 0.5; a zero
		// scale is skipped to avoid dividing by zero.
		if (resize && base.transform.parent != null && base.transform.parent.parent != null && base.transform.parent.parent.localScale.x != 0f)
		{
			for (int i = 0; i < particles.Count; i++)
			{
				particles[i].particle.startSize = particles[i].initialSize / base.transform.parent.parent.localScale.x;
			}
		}
	}

	private void playParticle(object obj)
	{
		// With ignoreTimeScale the system is not started with Play; Update simulates it instead.
		if (ignoreTimeScale)
		{
			isPlayed = true;
		}
		else if (this != null && particle != null)
		{
			particle.Play();
		}
	}

	/// <summary>
	/// Only clears isPlayed, which ends the manual simulation in Update.
	/// </summary>
	public void stop()
	{
		isPlayed = false;
	}

	private void Update()
	{
		if (isPlayed && ignoreTimeScale && particle != null)
		{
			// Adds this frame's unscaled time to the simulation, including children, without
			// restarting it.
			particle.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
