using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Game;
using Helpshift;
using StringInject;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameGUI.Widgets;
using TMPro;

namespace GameGUI.Other {

	public class SplashScreen : MonoBehaviour {

		private const string HintLocalizationsKey = "dialog/loading_hint";
		private const int HelpButtonFirstShowDuration = 10 * 1000;
		private const int HintChangeMilliseconds = 9000;


		public SimpleProgressBar 		progressBar;
		public TextMeshProUGUI 			progressBarLabel;
		public TextMeshProUGUI			downloadedSize;
		public Canvas 					helpButtonCanvas;




		[SerializeField]
		private GameObject				_hintTextContainer;

		[SerializeField]
		private TextMeshProUGUI			_hintText;


		private bool                                _prevShotPaused;
		private readonly LazyInjection<ITimer>		_timer					= new LazyInjection<ITimer>();
		private readonly LazyInjection<Data.ILocalization>	_localization	= new LazyInjection<Data.ILocalization>();
		private readonly LazyInjection<Core.IEventDispatcher>	_eventDispatcher = new LazyInjection<Core.IEventDispatcher>();
		private readonly LazyInjection<IWritableStorage>		_storage 		= new LazyInjection<IWritableStorage>();

		private List<string>						_hints				= null;
		private List<string>						_hintsShown			= new List<string>();

		private bool								_isHelpshiftShowed	= false;

		private void Awake() {
			_hintTextContainer.SetActive(false);
		}

		private void Start() {
			_eventDispatcher.instance.addEventListener("prev_shot_paused", onPrevShotPaused);

			AudioHelper.fireAudioEvent("MuteSounds", AudioHelper.AudioEventType.General);
			_eventDispatcher.instance.executeEvent("shot_paused", null);
			_eventDispatcher.instance.executeEvent("gesture_hide", null);

			_localization.instance.onUpdated += updateHints;

			GUIUtils.sort(GetComponent<Canvas>(), GUIConstant.Sorting.SplashScreen);

			progressBarLabel.text = TheGame.ioc.getClass<ILocalization>().localizedOrKey("loading/empty");

			updateHints();

			if (!_storage.instance.fileExists("localsave/flag_helpshiftShowed")) {
				helpButtonCanvas.gameObject.SetActive(false);
				TheGame.ioc.getClass<IScheduler>().schedule(HelpButtonFirstShowDuration, (obj) => {
					helpButtonCanvas.gameObject.SetActive(true);
				});
				_storage.instance.writeText("localsave/flag_helpshiftShowed", string.Empty);
			}
			else {
				helpButtonCanvas.gameObject.SetActive(true);
			}
		}

		private void OnDestroy() {
			_eventDispatcher.instance.removeEventListener("prev_shot_paused", onPrevShotPaused);

			AudioHelper.fireAudioEvent("UnmuteSounds", AudioHelper.AudioEventType.General);
			_eventDispatcher.instance.executeEvent("gesture_show", null);
			if (!_prevShotPaused) {
				_eventDispatcher.instance.executeEvent("shot_played", null);
			}

			_localization.instance.onUpdated -= updateHints;
		}

		public void Destroy() {
			Destroy(gameObject);
		}

		private void onPrevShotPaused(object data){
			_prevShotPaused=(bool)data;
		}

		private void updateHints() {
			var hintLocales		= _localization.instance.localesByPath(HintLocalizationsKey);
			_hints = hintLocales != null && hintLocales.Values != null
				? new List<string>(hintFilter(hintLocales))
				: new List<string>();
			setLastHintShown();

			if(_hintTextContainer.activeSelf) {
				return;
			}

			_hintTextContainer.SetActive(true);
			_timer.instance.createExecute(HintChangeMilliseconds, onHintTimer);
		}

		private static List<string> hintFilter(Dictionary<string, string> hintLocales) {
#if UNITY_ANDROID
			var platformString = "android";
#else
			var platformString = "noplatform";
#endif
			var hints = hintLocales.Where(e => {
				var key = e.Key;
				if (!string.IsNullOrEmpty(key)) {
					if (key.StartsWith(HintLocalizationsKey) && 
						key.Length > HintLocalizationsKey.Length + 1 && 
						key[HintLocalizationsKey.Length] == '/' && 
						!Char.IsDigit(key[HintLocalizationsKey.Length + 1])) {

						key = key.Substring(HintLocalizationsKey.Length + 1);

						return key.StartsWith(platformString);
					}
				}

				return true;
			}).Select(e => e.Value).ToList();

			return hints;
		}

		private void setLastHintShown() {
			string viewedHintText	= null;

			if (_hintsShown.Count != 0) {
				viewedHintText	= _hintsShown[_hintsShown.Count - 1];
			}

			_hintsShown.Clear();

			if (viewedHintText != null && _hints.Remove(viewedHintText)) {
				_hintsShown.Add(viewedHintText);
			}
		}

		private void onHintTimer(ITimerTask hintChangeTask) {
			if (_hints.Count == 0 && _hintsShown.Count != 0) {
				var swap	= _hints;
				_hints		= _hintsShown;
				_hintsShown	= swap;
			}

			if (_hintText == null || _hints.Count == 0) {
				_timer.instance.remove(hintChangeTask);

				if (_hintTextContainer != null) {
					_hintTextContainer.SetActive(false);
				}

				return;
			}

			var hintIndex	= UnityEngine.Random.Range(0, _hints.Count);
			var hint		= _hints[hintIndex];
			_hints.RemoveAt(hintIndex);
			_hintsShown.Add(hint);
		
			_hintText.text	= hint.injectAllKeys();
		}

		public void showHelp() {
			if(!_isHelpshiftShowed) {
				var shift = HelpshiftSdk.getInstance();
				if(shift == null) {
					return;
				}
				var gameController = TheGame.ioc.getClass<Game.IGameController>(false);
				if(!string.IsNullOrEmpty(gameController.userId)) {
					shift.updateMetaData(HelpshiftHelper.getCommonMetaData());
				}
				var config = new Dictionary<string, object>();
				config.Add("enableFullPrivacy", true);
				shift.showConversation(config);

				var helpshiftInit = FindObjectOfType<HelpshiftInitialization>();
				if(helpshiftInit != null) {
					helpshiftInit.onSessionEnd -= helpshiftSessionEnd;
					helpshiftInit.onSessionEnd += helpshiftSessionEnd;
				}
				
				_isHelpshiftShowed = true;
			}
		}

		private void helpshiftSessionEnd() {
			var helpshiftInit = FindObjectOfType<HelpshiftInitialization>();
			if(helpshiftInit != null) {
				helpshiftInit.onSessionEnd -= helpshiftSessionEnd;
			}
			_isHelpshiftShowed = false;
		}
	}
}
