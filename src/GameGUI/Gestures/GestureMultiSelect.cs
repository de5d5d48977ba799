using System;
using System.Collections.Generic;
using Data.Battle;
using Game.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// The selector's gesture: one target button per living enemy; the pick is handed on as the
	/// enemy's hero id. When time runs out the first enemy is picked. Its parameters are the
	/// enemies count, the hated enemies' ids, the enemies' ids and their lost health shares.
	/// </summary>
	public class GestureMultiSelect : MonoBehaviour, ISpecialGesture
	{
		public event Action<float> onGestureComplete;
		public event Action<object> onGestureData;
		public event Action<ISpecialGesture> onHideComplete;

		[SerializeField] private ParticleSystem _successParticle;
		[SerializeField] private ParticleSystem _failParticle;
		[SerializeField] private Button[] _targets = new Button[0];
		[SerializeField] private GameObject[] _hateMarks = new GameObject[0];
		[SerializeField] private Image[] _healthBars = new Image[0];
		[SerializeField] private float _defaultDuration = 5f;

		private List<int> _enemiesId = new List<int>();
		private float _duration;
		private float _timeLeft;
		private bool _isPaused;

		public ParticleSystem successParticle { get { return _successParticle; } }
		public ParticleSystem failParticle { get { return _failParticle; } }
		public RectTransform gestureRectTransform { get { return transform as RectTransform; } }
		public float getDefaultDuration { get { return _defaultDuration; } }
		public bool isActive { get; private set; }

		public void setParameters(object parameters)
		{
			object[] values = parameters as object[];
			if (values == null || values.Length < 4)
				return;
			int count = (int)values[0];
			List<int> hated = (List<int>)values[1];
			_enemiesId = (List<int>)values[2];
			List<float> health = (List<float>)values[3];
			for (int i = 0; i < _targets.Length; i++)
			{
				bool isUsed = i < count && i < _enemiesId.Count;
				_targets[i].gameObject.SetActive(isUsed);
				if (i < _hateMarks.Length)
					_hateMarks[i].SetActive(isUsed && hated.Contains(_enemiesId[i]));
				if (i < _healthBars.Length && i < health.Count)
					_healthBars[i].fillAmount = 1f - health[i];
				int index = i;
				_targets[i].onClick.RemoveAllListeners();
				_targets[i].onClick.AddListener(() => select(index));
			}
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
			_timeLeft = _duration > 0 ? _duration : _defaultDuration;
			isActive = true;
		}

		public void stopGesture()
		{
			if (isActive && _enemiesId.Count > 0)
				select(0);
			isActive = false;
		}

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

		private void select(int index)
		{
			if (!isActive || index >= _enemiesId.Count)
				return;
			isActive = false;
			if (_successParticle != null)
				_successParticle.Play();
			if (onGestureData != null)
				onGestureData(_enemiesId[index]);
		}
	}
}
