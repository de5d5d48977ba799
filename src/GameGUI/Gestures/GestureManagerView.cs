/*
 * Owns at most one live gesture, instantiated from resources under this object's transform.
 * loadGesture replaces any current gesture and binds its completion and data events, and
 * startGesture shows and starts it. A successful completion, or any data, reports success, tears
 * the gesture down through hideGesture and then raises the matching event. Every quest event
 * carries the gesture's name.
 */
using System;
using Core;
using Game;
using Game.Battle;
using GameGUI.Animations;
using Platform;
using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// Loads the battle's gestures from GUI/Gestures/&lt;name&gt;, shows one at a time and hands
	/// its result on; tells the quests when a gesture shows, succeeds and closes. While
	/// tutorialLockGestureFail is set a failed gesture starts again instead of counting.
	/// </summary>
	public class GestureManagerView : MonoBehaviour
	{
		private const string GesturePathFormat = "GUI/Gestures/{0}";

		public event Action<float> onGestureComplete;
		public event Action<object> onGestureData;

		public bool tutorialLockGestureFail { get; set; }
		public bool gestureEnable { get; set; }
		public TutorialHand.HandAnimation currentGesture { get; private set; }

		private IEventDispatcher _eventDispatcher;
		private IResourceManager _resourceManager;
		private IDisposable _lockFailListener;
		private ISpecialGesture _gesture;
		private string _gestureName;

		public void init(IScheduler scheduler, IParticlePlayer particlePlayer, IGUIAnimation guiAnimation, IEventDispatcher eventDispatcher, IResourceManager resourceManager)
		{
			_eventDispatcher = eventDispatcher;
			_resourceManager = resourceManager;
			gestureEnable = true;
			// Any value that is not the bool true clears the lock.
			_lockFailListener = _eventDispatcher.addEventListener("gesture_lock_fail", value => tutorialLockGestureFail = value is bool && (bool)value);
		}

		public void shutdown()
		{
			hideGesture();
			if (_lockFailListener != null)
				_lockFailListener.Dispose();
			_lockFailListener = null;
		}

		public ISpecialGesture loadGesture(string gestureName, Vector2 position, Vector3 scale, bool isLast)
		{
			hideGesture();
			GameObject gestureObject = (GameObject)Instantiate(_resourceManager.getResource<GameObject>(string.Format(GesturePathFormat, gestureName)));
			gestureObject.transform.SetParent(transform, false);
			// If several components implement ISpecialGesture, the last one found wins.
			foreach (MonoBehaviour component in gestureObject.GetComponentsInChildren<MonoBehaviour>(true))
				if (component is ISpecialGesture)
					_gesture = (ISpecialGesture)component;
			// hideGesture above left _gesture null, so a prefab without a gesture component is
			// destroyed and null is returned.
			if (_gesture == null)
			{
				Destroy(gestureObject);
				return null;
			}
			_gestureName = gestureName;
			currentGesture = handAnimation(gestureName);
			if (_gesture.gestureRectTransform != null)
			{
				_gesture.gestureRectTransform.anchoredPosition = position;
				_gesture.gestureRectTransform.localScale = scale;
			}
			_gesture.onGestureComplete += gestureComplete;
			_gesture.onGestureData += gestureData;
			// Reset before it is returned, so the caller gets it in its starting state; it does
			// not run until startGesture.
			_gesture.resetGesture();
			return _gesture;
		}

		public void startGesture()
		{
			if (_gesture == null)
				return;
			_gesture.animateShow();
			_gesture.startGesture();
			_eventDispatcher.executeEvent("gesture_showed", _gestureName);
		}

		/// <summary>
		/// The gesture's time is up: it stops where it is, which ends it.
		/// </summary>
		public void endGestureTime()
		{
			if (_gesture != null && _gesture.isActive)
				_gesture.stopGesture();
		}

		public void hideGesture()
		{
			if (_gesture == null)
				return;
			ISpecialGesture gesture = _gesture;
			_gesture = null;
			// Unsubscribes before stopping, so the stop cannot raise a completion that re-enters
			// this method.
			gesture.onGestureComplete -= gestureComplete;
			gesture.onGestureData -= gestureData;
			gesture.stopGesture();
			gesture.animateHide();
			_eventDispatcher.executeEvent("gesture_close", _gestureName);
			Destroy(((Component)gesture).gameObject);
		}

		private void gestureComplete(float value)
		{
			if (!gestureEnable)
				return;
			// A value of 0 or less is a failure. Under the tutorial lock, a failure restarts the
			// gesture without closing it or raising onGestureComplete.
			if (value <= 0 && tutorialLockGestureFail)
			{
				_gesture.resetGesture();
				_gesture.startGesture();
				return;
			}
			if (value > 0)
				_eventDispatcher.executeEvent("gesture_success", _gestureName);
			// Hides before raising the event, so a handler can load the next gesture at once.
			hideGesture();
			if (onGestureComplete != null)
				onGestureComplete(value);
		}

		private void gestureData(object data)
		{
			if (!gestureEnable)
				return;
			// Any data counts as a success.
			_eventDispatcher.executeEvent("gesture_success", _gestureName);
			hideGesture();
			if (onGestureData != null)
				onGestureData(data);
		}

		/// <summary>
		/// The hand a tutorial shows for the gesture: the first hand animation its name holds.
		/// </summary>
		private static TutorialHand.HandAnimation handAnimation(string gestureName)
		{
			foreach (TutorialHand.HandAnimation animation in Enum.GetValues(typeof(TutorialHand.HandAnimation)))
				if (gestureName.IndexOf(animation.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
					return animation;
			// Matching ignores case and follows the enum's order; with no match, the hand is
			// Click.
			return TutorialHand.HandAnimation.Click;
		}
	}
}
