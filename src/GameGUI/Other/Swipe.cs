/*
 * Detects quick swipes made with the left mouse button. While the button is held, it sums movement
 * separately for each direction. On release, it raises onSwipe if the gesture was long enough,
 * fast enough and almost entirely in one direction.
 */
using System;
using UnityEngine;

namespace GameGUI.Other {
	public class Swipe : MonoBehaviour {
        private const float MinimumDistance		= 50;
        private const float Fault				= 0.2f;
        private const float MaximumDurationMs	= 400f;

		public enum SwipeDirection {
			Up,
			Down,
			Left,
			Right
		}

		public event Action<SwipeDirection> onSwipe;

		private DateTime?			_startTime;
		/// <summary>
		/// The array is indexed by SwipeDirection's numeric values, so the enum order sets which
		/// slot each direction uses.
		/// </summary>
		private readonly float[]	_delta		= new float[4];
		private Vector3				_fingerStartPos = Vector2.zero;
		private Vector3?			_oldPosition = Vector3.zero;

		private void Update () {
			if (Input.GetMouseButtonDown (0)) {
				_startTime					= DateTime.Now;
				_fingerStartPos				= Input.mousePosition;
				_oldPosition				= _fingerStartPos;

				for (var i = 0; i < _delta.Length; i++) {
					_delta[i] = 0;
				}
			}

			if (Input.GetMouseButton (0)) {
				var move = Input.mousePosition - _oldPosition.Value;
				_oldPosition = Input.mousePosition;

				if (move.x > 0) {
					_delta[(int)SwipeDirection.Right]	+= move.x;
				} else {
					_delta[(int)SwipeDirection.Left]	+= Math.Abs (move.x);
				}

				if (move.y > 0) {
					_delta[(int)SwipeDirection.Up]		+= move.y;
				} else {
					_delta[(int)SwipeDirection.Down]	+= Math.Abs (move.y);
				}
			}

			if (Input.GetMouseButtonUp (0) && _startTime.HasValue) {
				// Gestures that end less than 50 units from the press point, or that last longer
				// than 400 ms, are ignored.
				if ((Input.mousePosition - _fingerStartPos).magnitude < MinimumDistance) {
					return;
				}

				if ((DateTime.Now - _startTime.Value).TotalMilliseconds > MaximumDurationMs) {
					return;
				}

				// Dividing by the largest total makes the dominant direction exactly 1, which
				// IndexOf then finds. For example, Right 200 and Up 30 normalize to Up 0.15, which
				// is under the 0.2 Fault, so a Right swipe fires.
				var max = Mathf.Max(_delta);
				for (var i = 0; i < _delta.Length; i++) {
					_delta[i] /= max;
				}

				var dominantPart = Array.IndexOf (_delta, 1.0f);
				for (var i = 0; i < _delta.Length; i++) {
					if (i == dominantPart) {
						continue;
					}

					if (_delta[i] > Fault) {
						return;
					}
				}

				if (onSwipe != null) {
					onSwipe((SwipeDirection) dominantPart);
				}
				_startTime = null;
			}
		}
	}
}
