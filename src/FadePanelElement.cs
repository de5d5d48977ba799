/*
 * Fades a UI Image through its own copy of its material, either as a plain fade or as a change in
 * vignette radius, using the serialized setting chosen for that mode. init binds each setting's
 * delegates and must run before fadeIn, fadeOut, setFade or any read of fadeMode. A fade starts
 * after a scheduled delay of 100 and then runs as a time-based coroutine. When it ends,
 * fadeComplete snaps the image to the end value and, one frame later, runs the queued completion
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadePanelElement : MonoBehaviour {
	public List<FadeSettings>	fadeSettings = new List<FadeSettings> ();
	[Tooltip("Move to last sibling when used.")]
	public bool					setAsLast = true;

	private ICoroutineState					_fadeCoroutine;
	private Material						_faderMaterial;
	private FadeSettings					_currentFadeSetting;
	private bool							_isFadeIn; // True: we are fade in (or already in), false: fade out (or already out).
	private bool							_isAnimate; // Busy.
	private int								_fadeVersion; // Identifies the latest requested fade.

	private LazyInjection<IScheduler>		_scheduler			= new LazyInjection<IScheduler>();
	private LazyInjection<IHomeThreadHelper>		_homeThreadHelper	= new LazyInjection<IHomeThreadHelper>();

	private Queue<Action>					_onFadeCompleteQueue = new Queue<Action>();

	public event Action		onEnabledOrDisabled;

	public FadeMode fadeMode {
		get {
			return _currentFadeSetting.mode;
		}

		set {
			// Selecting the mode that is already active returns early, so that setting's init does
			// not run again.
			if(_currentFadeSetting != null && _currentFadeSetting.mode == value) {
				return;
			}
			_currentFadeSetting = fadeSettings.Find(setting => setting.mode == value);
			_currentFadeSetting.init();
		}
	}

	private void OnEnable() {
		if (onEnabledOrDisabled != null) {
			onEnabledOrDisabled();
		}
	}

	private void OnDisable() {
		if (onEnabledOrDisabled != null) {
			onEnabledOrDisabled();
		}
	}

	private void Update () {
		if(setAsLast) {
			transform.SetAsLastSibling();
		}
	}

	public void init() {
		var image = GetComponent<Image>();
		// The copy keeps this element's shader changes from reaching other Images that share the
		// original material.
		_faderMaterial = new Material(image.material);
		image.material = _faderMaterial;
		for(var i = 0; i < fadeSettings.Count; i++){
			switch(fadeSettings[i].mode){
			case FadeMode.Simple:
				fadeSettings[i].getCurrentValue = getCurrentValueSimple;
				fadeSettings[i].setFade = setFadeSimple;
				fadeSettings[i].init = initSimple;
				break;
			case FadeMode.Vignette:
				fadeSettings[i].getCurrentValue = getCurrentValueVignette;
				fadeSettings[i].setFade = setFadeVignette;
				fadeSettings[i].init = initVignette;
				break;
			}
		}
		if(fadeSettings.Count > 0){
			fadeMode = fadeSettings[0].mode;
		}
	}

	public void fadeIn(FadeMode? mode = null, float? time = null, Action onComplete = null) {
		// The fade is already in, or heading to, the requested state, so no new fade starts; the
		// callback joins the queue if a fade is running, otherwise it runs at once.
		if (_isFadeIn) {
			if (onComplete != null) {
				if (_isAnimate) {
					_onFadeCompleteQueue.Enqueue(onComplete);
				} else {
					onComplete();
				}
			}

			return;
		}

		if (mode != null) {
			fadeMode = (FadeMode)mode;
		}
		fade(true, time != null ? (float)time : _currentFadeSetting.fadeTime, onComplete);
	}

	public void fadeOut(FadeMode? mode = null, float? time = null, Action onComplete = null) {
		if (!_isFadeIn) {
			if (onComplete != null) {
				if (_isAnimate) {
					_onFadeCompleteQueue.Enqueue(onComplete);
				} else {
					onComplete();
				}
			}

			return;
		}

		if (mode != null) {
			fadeMode = (FadeMode)mode;
		}
		fade(false, time != null ? (float)time : _currentFadeSetting.fadeTime, onComplete);
	}

	/// <summary>
	/// value is a fraction between the setting's fadeFrom and fadeTo; with 0 and 1, a value of 0.5
	/// gives 0.5. The call does nothing while an animation runs. Only exactly 0 or 1 changes the
	/// direction flag, and 0 hides the object unless ignoreMinimal is set.
	/// </summary>
	public void setFade(float value,bool ignoreMinimal) {
		if(_isAnimate) {
			return;
		}
		var fade = Mathf.Lerp(_currentFadeSetting.fadeFrom, _currentFadeSetting.fadeTo, value);
		_currentFadeSetting.setFade(fade);
		if (Math.Abs(value) < Mathf.Epsilon) {
			_isFadeIn = false;
		} else if (Math.Abs(value - 1f) < Mathf.Epsilon) {
			_isFadeIn = true;
		}
		gameObject.SetActive(!ignoreMinimal && value < Mathf.Epsilon ? false : true);
	}

	private void fade(bool isFadeIn, float time, Action onComplete) {
		gameObject.SetActive(true);

		// Reversing direction mid-fade cancels the running coroutine and flushes the callbacks of
		// the abandoned fade before the new callback is queued.
		if (_isFadeIn != isFadeIn && _isAnimate) {
			// If we start fade to was already fading but nothat. First cancel prev animation with execute OnComplete. then use coroutine
			if(_fadeCoroutine != null) {
				_fadeCoroutine.cancel();
			}
			executeFadeComplete();
		}

		if (onComplete != null) {
			_onFadeCompleteQueue.Enqueue(onComplete);
		}

		_isFadeIn = isFadeIn;
		_isAnimate = true;
		// If another fade request arrives during the delay, the earlier scheduled callback sees a
		// stale version and does nothing, so only the latest request animates.
		var version = ++_fadeVersion;
		_scheduler.instance.schedule(100, x => {
			if (version == _fadeVersion) {
				// time is given in seconds and turned into milliseconds here; the target is fadeTo
				// when fading in and fadeFrom when fading out.
				_fadeCoroutine = _homeThreadHelper.instance.executeCoroutine(animateFade(time * 1000, isFadeIn ? _currentFadeSetting.fadeTo : _currentFadeSetting.fadeFrom), fadeComplete);
			}
		});
	}

	/// <summary>
	/// Starts from the material's current value rather than fadeFrom, so a reversed fade continues
	/// from where the previous one stopped. Progress comes from wall-clock time: over 500 ms, at
	/// 250 ms elapsed, fading 0 to 1 gives 0.5. The final frame may stop short of the target.
	/// </summary>
	private IEnumerator animateFade(float time, float fadeTo) {
		var currentTime = DateTime.Now;
		var endAnimationTime = currentTime.AddMilliseconds(time);

		var fadeFrom = _currentFadeSetting.getCurrentValue();

		while (DateTime.Now < endAnimationTime) {
			var value = Mathf.Lerp(fadeFrom, fadeTo, (float)((DateTime.Now - currentTime).TotalMilliseconds / time));
			_currentFadeSetting.setFade(value);

			yield return null;
		}
	}

	private void fadeComplete() {
		_isAnimate = false;

		_homeThreadHelper.instance.executeCoroutine(fadeCompleteCoroutine());
	}

	private IEnumerator fadeCompleteCoroutine() {
		// Sets the exact end value that animateFade's last frame may have missed.
		_currentFadeSetting.setFade(_isFadeIn ? _currentFadeSetting.fadeTo : _currentFadeSetting.fadeFrom);

		yield return null;

		executeFadeComplete();

		// Hides the object only if it ended faded out and no callback started a new fade.
		if (!_isFadeIn && !_isAnimate) {
			gameObject.SetActive(false);
		}
	}

	private void executeFadeComplete() {
		while (_onFadeCompleteQueue.Count > 0) {
			var action = _onFadeCompleteQueue.Dequeue();
			action();
		}
	}

	private void initSimple(){
		_faderMaterial.SetFloat(ShaderCachedProperties._VignetteRadius, 2);
	}

	private float getCurrentValueSimple() {
		return _faderMaterial.GetFloat(ShaderCachedProperties._FadeOut);
	}

	private void setFadeSimple(float value) {
		_faderMaterial.SetFloat(ShaderCachedProperties._FadeOut, value);
	}

	private void initVignette(){
		
	}

	private float getCurrentValueVignette() {
		return _faderMaterial.GetFloat(ShaderCachedProperties._VignetteRadius);
	}
		
	private void setFadeVignette(float value) {
		_faderMaterial.SetFloat(ShaderCachedProperties._VignetteRadius, value);
		// The fade output switches in a single step at radius 0.15 instead of blending.
		if(value < 0.15f){
			_faderMaterial.SetFloat(ShaderCachedProperties._FadeOut, 0);
		}else{
			_faderMaterial.SetFloat(ShaderCachedProperties._FadeOut, 1);
		}
	}

}
