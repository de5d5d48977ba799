using System;
using Data.Battle;
using Game.Battle;
using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// What the battle's gestures share: their events, particles and time. A started gesture counts its time down while
	/// it is not paused; when the time is out it stops (stopGesture), which ends it as the kind of gesture does.
	/// </summary>
	public abstract class SpecialGesture : MonoBehaviour, ISpecialGesture
	{
		public event Action<float> onGestureComplete;
		public event Action<object> onGestureData;
		public event Action<ISpecialGesture> onHideComplete;

		[SerializeField] private ParticleSystem _successParticle;
		[SerializeField] private ParticleSystem _failParticle;

		private float _duration;
		private float _timeLeft;
		private bool _isPaused;

		public ParticleSystem successParticle { get { return _successParticle; } }
		public ParticleSystem failParticle { get { return _failParticle; } }
		public RectTransform gestureRectTransform { get { return transform as RectTransform; } }
		public abstract float getDefaultDuration { get; }
		public bool isActive { get; protected set; }

		public virtual void setParameters(object parameters)
		{
		}

		public void setMeta(GestureChangedMeta meta)
		{
		}

		public void setGestureTime(float time)
		{
			_duration = time;
		}

		public void resetGesture()
		{
			isActive = false;
			_isPaused = false;
			_timeLeft = _duration;
		}

		public void startGesture()
		{
			_timeLeft = _duration > 0 ? _duration : getDefaultDuration;
			isActive = true;
		}

		public abstract void stopGesture();

		public void animateShow()
		{
			gameObject.SetActive(true);
		}

		public void animateHide()
		{
			gameObject.SetActive(false);
			if (onHideComplete != null)
				onHideComplete(this);
		}

		public void pause()
		{
			_isPaused = true;
		}

		public void resume()
		{
			_isPaused = false;
		}

		private void Update()
		{
			if (!isActive || _isPaused)
				return;
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0)
				stopGesture();
		}

		/// <summary>
		/// Ends the active gesture with its result, or with the data it picked (a target), showing the particle.
		/// </summary>
		protected void complete(float value, object data, ParticleSystem particle)
		{
			if (!isActive)
				return;
			isActive = false;
			if (particle != null)
				particle.Play();
			if (data == null && onGestureComplete != null)
				onGestureComplete(value);
			if (data != null && onGestureData != null)
				onGestureData(data);
		}
	}
}
