using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// Shows frames per second, averaged over each half second of unscaled time.
	/// </summary>
	public class FPSCounter : MonoBehaviour
	{
		private const float Interval = 0.5f;

		[SerializeField] private Text _text;

		private int _frames;
		private float _elapsed;

		public float fps { get; private set; }

		private void Update()
		{
			_frames++;
			_elapsed += Time.unscaledDeltaTime;
			if (_elapsed < Interval)
				return;
			fps = _frames / _elapsed;
			_text.text = Mathf.RoundToInt(fps) + " FPS";
			_frames = 0;
			_elapsed = 0;
		}
	}
}
