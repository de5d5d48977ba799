/*
 * Shows the free booster as either a claimable icon, with a splash and a particle effect, or a
 * cooldown icon with a slider that counts down once a second. showReady and showCooldown switch
 * between the two states by setting imageName. The button handler added in Awake reads imageName
 * to choose between raising onClaimClick and onCooldownClick. The canCooldown flag gates
 * showCooldown: while it is false, only the latest cooldown request is kept, and it is replayed
 * when the flag is set back to true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	public class FreeBoosterIcon : ImageWidget
	{
		private const string ReadyStateName = "free_booster_ready";

		[SerializeField]
		private Button _button = null;

		[SerializeField]
		private Image _freeSplash = null;

		[SerializeField]
		private Slider _progressSlider = null;

		[SerializeField]
		private Image _progressFill = null;

		/// <summary>
		/// The single running countdown task; startProgressTimer calls stopProgressTimer first, so
		/// two tasks never drive the slider at once.
		/// </summary>
		private ITimerTask _progressTask = null;

		private LazyInjection<ITimer> _timer = new LazyInjection<ITimer>();

		private LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

		private LazyInjection<Server.IServerTime> _serverTime = new LazyInjection<Server.IServerTime>();

		private LazyInjection<Platform.IPlatformStuff> _platform = new LazyInjection<Platform.IPlatformStuff>();

		private LazyInjection<Platform.IResourceManager> _resourceManager = new LazyInjection<Platform.IResourceManager>();

		private bool _canCooldown = true;

		/// <summary>
		/// Holds only the most recent showCooldown call made while cooldowns were blocked; a later
		/// blocked call replaces it.
		/// </summary>
		private Action _deferredCooldownState = null;

		private ParticleAnimator _effect = null;

		public event Action onCooldownClick;

		public event Action onClaimClick;

		protected override string spritesFolder
		{
			get
			{
				return "Offers";
			}
		}

		protected override string imageGOName
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Equals the seconds still left, since the slider value is maxTime minus secondsLeft: with
		/// a max of 3600 and 600 seconds left, the value is 3000 and this returns 600.
		/// </summary>
		public int timeLeft
		{
			get
			{
				return (int)(_progressSlider.maxValue - _progressSlider.value);
			}
		}

		public bool canCooldown
		{
			get
			{
				return _canCooldown;
			}
			set
			{
				_canCooldown = value;
				// Setting true replays the deferred cooldown call once, then drops it.
				if (value && _deferredCooldownState != null)
				{
					_deferredCooldownState();
					_deferredCooldownState = null;
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();
			_freeSplash.color = GUIConstant.ColorWarning;
			_progressFill.color = GUIConstant.ColorInfo;
			_button.onClick.AddListener(delegate
			{
				// The icon counts as claimable only while showReady set this image.
				bool isReady = imageName == ReadyStateName;
				if (isReady)
				{
					// Disabled so the claim cannot be raised twice from one ready state;
					// showCooldown turns the button back on.
					_button.interactable = false;
					if (this.onClaimClick != null)
					{
						this.onClaimClick();
					}
				}
				else if (this.onCooldownClick != null)
				{
					this.onCooldownClick();
				}
			});
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_timer.instance.remove(_progressTask);
		}

		public void showReady()
		{
			// Blocks any cooldown display until a caller sets canCooldown to true again.
			canCooldown = false;
			imageName = ReadyStateName;
			_timer.instance.remove(_progressTask);
			_freeSplash.gameObject.SetActive(true);
			if (_effect == null)
			{
				_effect = GUIUtils.applyBundledEffect(_resourceManager.instance, image.transform, "Offers/Effects", "free_booster_ready");
			}
			_progressSlider.gameObject.SetActive(false);
			base.gameObject.SetActive(true);
		}

		public void showCooldown(long duration, long cooldownAt)
		{
			if (!canCooldown)
			{
				_deferredCooldownState = delegate
				{
					showCooldown(duration, cooldownAt);
				};
				return;
			}
			imageName = "free_booster_cooldown";
			_button.interactable = true;
			// Remaining seconds are taken from server time: with cooldownAt 1000, duration 600 and
			// now 1300, 300 seconds are left of a 600-second bar.
			long secondsLeft = cooldownAt + duration - _serverTime.instance.nowTimestamp;
			startProgressTimer((int)secondsLeft, (int)duration);
			// Runs after startProgressTimer, which turns the splash on, so the splash ends up
			// hidden in the cooldown state.
			_freeSplash.gameObject.SetActive(false);
			Platform.SceneUtils.disableDestroy<ParticleAnimator>(ref _effect);
			base.gameObject.SetActive(true);
		}

		private void startProgressTimer(int timeLeft, int maxTime)
		{
			stopProgressTimer();
			_progressSlider.maxValue = maxTime;
			// From this moment, elapsed time is counted on the platform clock, not on server time.
			DateTime startTime = _platform.instance.now;
			Action<ITimerTask> action = delegate(ITimerTask timerTask)
			{
				int secondsLeft = timeLeft - (int)(_platform.instance.now - startTime).TotalSeconds;
				if (secondsLeft < 0)
				{
					secondsLeft = 0;
				}
				_progressSlider.value = maxTime - secondsLeft;
				if (secondsLeft == 0)
				{
					stopProgressTimer();
				}
			};
			_progressTask = _timer.instance.create(1000, true, action);
			// Runs the update once right away, so the slider is correct before the first tick.
			action(_progressTask);
			_progressSlider.gameObject.SetActive(true);
			_freeSplash.gameObject.SetActive(true);
		}

		private void stopProgressTimer()
		{
			if (_progressTask != null)
			{
				_progressTask.stop();
				_progressTask = null;
			}
		}
	}
}
