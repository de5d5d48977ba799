using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// The player's rage bar: the fill moves to each new value over animationTime and then reports
	/// onAnimateComplete; the text shows the description.
	/// </summary>
	public class RageBar : MonoBehaviour
	{
		public event Action<RageBar> onAnimateComplete;

		public bool showParticle = true;
		public float maxValue = 100f;
		public float animationTime = 0.5f;
		[SerializeField] private Image _fill;
		[SerializeField] private Text _description;

		private float _target;
		private float _speed;

		public float value { get; private set; }

		public void setRageValue(float rageValue, string rageDescription)
		{
			_target = Mathf.Clamp(rageValue, 0, maxValue);
			_speed = animationTime > 0 ? Mathf.Abs(_target - value) / animationTime : float.MaxValue;
			if (_description != null)
				_description.text = rageDescription;
		}

		private void Update()
		{
			if (value == _target)
				return;
			float step = _speed * Time.deltaTime;
			value = value < _target ? Mathf.Min(value + step, _target) : Mathf.Max(value - step, _target);
			if (_fill != null)
				_fill.fillAmount = maxValue > 0 ? value / maxValue : 0;
			if (value == _target && onAnimateComplete != null)
				onAnimateComplete(this);
		}
	}
}
