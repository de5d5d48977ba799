/*
 * Runs the on-screen layer of a battle. init stores the injected services, lowers the UI camera's
 * near plane, empties the rage bar and saves the default bloom levels, and shutdown undoes that
 * work. toggleUI slides the initiative panel, rage bar and autobattle panel in or out and turns
 * letterboxing on or off. Player input leaves through events: tactic choice, ability use from
 * portraits, speed changes, skip and surrender. Readiness is reported two frames after init, and
 * onBattleStart fires two frames after Start. On a successful QTE, named iTween tweens flash the
 * bloom and then ease it back to the captured levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Data;
using Data.Battle;
using Data.GameObjects;
using Game;
using static Game.SceneObjects;
using Game.Sequences;
using GameGUI.Animations;
using GameGUI.ScreenManagement;
using GameGUI.Windows;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	public class BattleScreen : GUIScreen, IBattleScreen, IGUIScreen, IGUIView
	{
		public event Action onBattleStart;

		public event Action onBattleClose;

		public event Action<int> onUseAbility;

		public event Action onUnletterboxing;

		public event Action<int, bool> onTacticSelected;

		public event Action<float> onChangeSpeed;

		public event Action onAutobattleSkip;

		public event Action onSurrender;

		public HeroesManager heroesManager
		{
			get
			{
				return this.heroesManagerGO;
			}
		}

		public GestureManagerView gestureManager
		{
			get
			{
				return this.gestureManagerGO;
			}
		}

		public ISequenceLoader sequenceLoader
		{
			get
			{
				return this.sequenceLoaderGO;
			}
		}

		public HeroesHealthPanel initiativePanel
		{
			get
			{
				return this.overallInitiativePanel;
			}
		}

		public override UIMode uiMode
		{
			get
			{
				return UIMode.None;
			}
		}

		public override bool isReady
		{
			get
			{
				// The screen counts as ready only when the base screen is ready and either
				// waitForReady has finished its two-frame wait or show has set the flag early.
				return base.isReady && this._hasWaitedForReady;
			}
		}

		/// <summary>
		/// The sprites are loaded from Resources on first read and cached in __modifierSprites, so
		/// later reads reuse the same array.
		/// </summary>
		private Sprite[] _modifierSprites
		{
			get
			{
				if (this.__modifierSprites == null)
				{
					this.__modifierSprites = Resources.LoadAll<Sprite>(ModifierIconsPath);
				}
				return this.__modifierSprites;
			}
		}

		protected override void Start()
		{
			// The tactic sprites are loaded once here, and loadTacticTo passes the array to every
			// TacticIcon it creates.
			this._tacticSprites = Resources.LoadAll<Sprite>("GUI/Sprites/icon_tactics");
			base.Start();
			// The tactic list container and the template icon start hidden. showTactics turns the
			// container on again, and loadTacticTo turns on each clone.
			this.tacticsPlaceholder.transform.parent.gameObject.SetActive(false);
			this._tacticIconPrefab.gameObject.SetActive(false);
			// When the flag is set, each later DofAutofocus enable is forced back to _isAutofocus.
			// The direct call handles an instance that already exists.
			if (this.isAutofocusDisabled)
			{
				DofAutofocus.onEnabled += this.autofocusEnabled;
				this.autofocusEnabled();
			}
			// startDelay raises onBattleStart two frames from now rather than during Start.
			base.StartCoroutine(this.startDelay());
		}

		public override void show()
		{
			// Opening over a BattlePrepareWindow marks the screen ready at once, so waitForReady's
			// two-frame wait is not needed for isReady.
			if (this._guiManager.instance.currentWindow != null && this._guiManager.instance.currentWindow is BattlePrepareWindow)
			{
				this._hasWaitedForReady = true;
			}
			base.show();
		}

		private void autofocusEnabled()
		{
			// Unity overloads == for components, so this check is true once the screen is
			// destroyed. It stops the static DofAutofocus.onEnabled event from touching a
			// destroyed screen.
			if (this == null)
			{
				return;
			}
			this._autofocus = SceneUtils.objectOfType<DofAutofocus>();
			if (this._autofocus != null)
			{
				this._autofocus.enabled = this._isAutofocus;
			}
		}

		private void Update()
		{
			// While letterboxed, a second left click less than one unscaled second after the first
			// raises onUnletterboxing and stops checking. For example, clicks at 10.0 and 10.6
			// fire it, while 10.0 and 11.2 do not. Unscaled time keeps this working when the time
			// scale changes.
			if (this._checkUnletterbox && Input.GetMouseButtonDown(0))
			{
				if (Mathf.Abs(Time.unscaledTime - this._lastClickTime) < 1f)
				{
					if (this.onUnletterboxing != null)
					{
						this.onUnletterboxing();
					}
					this._lastClickTime = 0f;
					this._checkUnletterbox = false;
					return;
				}
				this._lastClickTime = Time.unscaledTime;
			}
			// A stored click older than one second is reset to 0, so the next click starts a new
			// pair.
			if (this._lastClickTime != 0f && Mathf.Abs(Time.unscaledTime - this._lastClickTime) > 1f)
			{
				this._lastClickTime = 0f;
			}
		}

		/// <summary>
		/// Must run before the battle uses the screen. It also hides the stats panel and saves the
		/// camera and bloom values that shutdown and setDefaultBloom put back.
		/// </summary>
		public void init(IScheduler scheduler, IResourceManager resourceManager, IGUIAnimation guiAnimation, IParticlePlayer particlePlayer, IPlatformStuff platform, IGameEffects gameEffects)
		{
			this._resourceManager = resourceManager;
			this._guiAnimation = guiAnimation;
			this._particlePlayer = particlePlayer;
			this._platform = platform;
			this._gameEffects = gameEffects;
			this._scheduler = scheduler;
			this.gestureManager.init(scheduler, particlePlayer, guiAnimation, this._eventDispatcher.instance, resourceManager);
			StatsPanel instance = SceneObjects.StatsPanel.instance;
			if (instance != null)
			{
				instance.hide();
			}
			this.initiativePanel.init(this._particlePlayer, this._resourceManager);
			Camera mainCamera = SceneUtils.objectOfType<GUICanvasGlobalContainer>().UICamera;
			// The original near plane is kept in _camNearValueTemp for shutdown, and
			// NearCamSetting (-500) is used during the battle.
			this._camNearValueTemp = mainCamera.nearClipPlane;
			mainCamera.nearClipPlane = NearCamSetting;
			this.rageBar.gameObject.SetActive(true);
			this.rageBar.onAnimateComplete += this.rageTweenComplete;
			this.setRageValue(true, 0f, string.Empty);
			// These levels are what setDefaultBloom restores, and they differ from the per-flash
			// values captured in executeBloomTweens.
			this._defaultBloomItensityValue = SceneObjectInstance<ImageEffects>.instance.bloom.intensity;
			this._defaultBloomTresholdValue = SceneObjectInstance<ImageEffects>.instance.bloom.treshold;
			base.StartCoroutine(this.waitForReady());
		}

		private IEnumerator waitForReady()
		{
			// After two frames, TryReady reports readiness. Any ModificationEnvironment in the
			// scene is then set up with the name stored by setModification, which is still null if
			// that was never called.
			yield return null;
			yield return null;
			this._hasWaitedForReady = true;
			this.TryReady();
			ModificationEnvironment environment = UnityEngine.Object.FindObjectOfType<ModificationEnvironment>();
			if (environment != null)
			{
				environment.setupEnvironment(this._modification);
			}
			yield break;
		}

		public void shutdown()
		{
			// Once these events are cleared, a later hide raises no onBattleClose.
			this.onBattleStart = null;
			this.onBattleClose = null;
			StatsPanel instance = SceneObjects.StatsPanel.instance;
			if (instance != null)
			{
				instance.show();
			}
			// Letterboxing is removed instantly, with no 0.5 s transition.
			this._gameEffects.unLetterboxing(0f, null);
			GUICanvasGlobalContainer guiContainer = SceneUtils.objectOfType<GUICanvasGlobalContainer>();
			if (guiContainer != null && guiContainer.UICamera != null)
			{
				guiContainer.UICamera.nearClipPlane = this._camNearValueTemp;
			}
			// The rage and autofocus handlers added in init and Start are removed here.
			this.rageBar.onAnimateComplete -= this.rageTweenComplete;
			ImageEffects imageEffects = UnityEngine.Object.FindObjectOfType<ImageEffects>();
			if (imageEffects != null)
			{
				UnityEngine.Object.Destroy(imageEffects.MainCamera);
			}
			this.heroesManager.deleteHeroesWithGameObjects();
			this.sequenceLoader.removeAllShots();
			this.initiativePanel.shutdown();
			this.gestureManager.shutdown();
			DofAutofocus.onEnabled -= this.autofocusEnabled;
			ModificationEnvironment environment = UnityEngine.Object.FindObjectOfType<ModificationEnvironment>();
			if (environment != null)
			{
				environment.setDefault();
			}
		}

		public override void hide()
		{
			base.hide();
			// onBattleClose is raised only after the base hide has finished.
			if (this.onBattleClose != null)
			{
				this.onBattleClose();
			}
		}

		public void toggleUI(BattleInterface type)
		{
			this._log.instance.LogFormat(LogTag, "switching interface to '{0}'", new object[]
			{
				type
			});
			// Autofocus is off only for the three preparation modes. The value takes effect the
			// next time autofocusEnabled runs.
			bool isAutofocus = type != BattleInterface.PrepareEnemy && type != BattleInterface.PreparePlayerPreviewEnemy && type != BattleInterface.PreparePlayerNoPreviewEnemy;
			this._isAutofocus = isAutofocus;
			// The battle UI slides in only for BattleInterface.Battle and out for every other
			// mode. Letterboxing is shown only for LetterboxMode, and entering it also closes an
			// open surrender dialog.
			this.changeBattleUIVisible(type == BattleInterface.Battle, 0.5f);
			this.changeLetterboxVisible(type == BattleInterface.LetterboxMode);
			if (type == BattleInterface.LetterboxMode)
			{
				this.closeAllMessageBoxes();
			}
		}

		public void setAutobattleButtonsActive(bool isActive)
		{
			// _autobattleActive also decides whether changeBattleUIVisible slides the autobattle
			// panel. setAutobattleButtonsShowed on its own only toggles the panel's visibility.
			this._autobattleActive = isActive;
			this.setAutobattleButtonsShowed(isActive);
		}

		public void setAutobattleButtonsShowed(bool isShowed)
		{
			this.autobattlePanel.gameObject.SetActive(isShowed);
		}

		public void setArena(string arenaName, string[] parameters)
		{
			if (arenaName == string.Empty)
			{
				return;
			}
			string objectToActive = string.Format("BattleArena{0}", arenaName);
		}

		public void setModification(string modification)
		{
			if (string.IsNullOrEmpty(modification))
			{
				return;
			}
			// The icon is found by exact sprite name in the cached modifier sprites. If no sprite
			// matches, the previous icon stays.
			Sprite modSprite = Array.Find<Sprite>(this._modifierSprites, (Sprite sprite) => sprite.name == modification);
			if (modSprite != null)
			{
				this.modificationImage.sprite = modSprite;
			}
			// The localization key has the form modification/<name>/name and is read through this
			// object's GUILocalized. The same text fills both the label and the animator's TMP
			// text.
			string modName = base.GetComponent<GUILocalized>().localized(string.Format("modification/{0}/name", modification));
			this.modificationName.text = modName;
			this.modificationAnimator.GetComponent<TextMeshProUGUI>().text = modName;
			// waitForReady passes this stored name to the ModificationEnvironment.
			this._modification = modification;
		}

		public void showModification()
		{
			this.modificationAnimator.SetTrigger("show");
			// While letterboxed, the banner moves 150 units down. The shift adds up on each call
			// made in that state.
			if (this._checkUnletterbox)
			{
				RectTransform rectTransform = this.modificationAnimator.GetComponent<RectTransform>();
				Vector2 anchoredPosition = rectTransform.anchoredPosition;
				anchoredPosition.y -= 150f;
				rectTransform.anchoredPosition = anchoredPosition;
			}
		}

		public void setCanShowSurrenderButton(bool canShowSurrenderButton)
		{
			this._canShowSurrenderButton = canShowSurrenderButton;
		}

		public void onBattleEnd()
		{
			// Closes any surrender dialog, hides the surrender button, blocks it from showing
			// again and hides the gesture.
			this.closeAllMessageBoxes();
			this.hideSurrenderButton();
			this.setCanShowSurrenderButton(false);
			this.gestureManager.hideGesture();
		}

		private void showSurrenderButton()
		{
			// Each call restarts the two-second timer, so the button hides two seconds after the
			// latest show. Invoke finds the method by its string name, so renaming
			// hideSurrenderButton means the button is never hidden by this timer.
			this.surrenderAnimator.SetBool("show", true);
			base.CancelInvoke("hideSurrenderButton");
			base.Invoke("hideSurrenderButton", 2f);
		}

		private void hideSurrenderButton()
		{
			this.surrenderAnimator.SetBool("show", false);
		}

		public void heroDamaged(bool isQTESuccess)
		{
			// The image effects are fetched again on every hit, and the flash runs only for a
			// successful QTE.
			this._imageEffects = SceneObjectInstance<ImageEffects>.instance;
			if (this._imageEffects != null && isQTESuccess)
			{
				base.StartCoroutine(this.executeBloomTweens());
			}
		}

		/// <summary>
		/// Running bloom tweens are stopped first, then two frames pass before the current levels
		/// are captured. Intensity then rises to 3.5 times its value, and threshold falls to 0.02,
		/// both over 0.1 s. The oncomplete callbacks ease them back over 0.3 s, so 1.2 intensity
		/// goes to 4.2 and back to 1.2.
		/// </summary>
		private IEnumerator executeBloomTweens()
		{
			this.stopBloomTweens();
			yield return null;
			yield return null;
			this._lastBloomItensityValue = this._imageEffects.bloom.intensity;
			this._lastBloomTresholdValue = this._imageEffects.bloom.treshold;
			// iTween finds the onupdate and oncomplete handlers by name on this gameObject. The
			// tween names are what stopBloomTweens uses to find them.
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				BloomItensityTweenName,
				"from",
				this._lastBloomItensityValue,
				"to",
				this._lastBloomItensityValue * 3.5f,
				"time",
				0.1f,
				"onupdate",
				"setBloomItensityValue",
				"oncomplete",
				"setBloomItensityDefault",
				"ignoretimescale",
				true
			}));
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				BloomTresholdTweenName,
				"from",
				this._lastBloomTresholdValue,
				"to",
				0.02f,
				"time",
				0.1f,
				"onupdate",
				"setBloomTresholdValue",
				"oncomplete",
				"setBloomTresholdDefault",
				"ignoretimescale",
				true
			}));
			yield break;
		}

		private void setBloomItensityValue(float value)
		{
			// The field is changed on a local settings value, and the whole value is then assigned
			// back to bloom. This is the onupdate target of both intensity tweens.
			ImageEffects.BloomSettings bloom = this._imageEffects.bloom;
			bloom.intensity = value;
			this._imageEffects.bloom = bloom;
		}

		private void setBloomTresholdValue(float value)
		{
			ImageEffects.BloomSettings bloom = this._imageEffects.bloom;
			bloom.treshold = value;
			this._imageEffects.bloom = bloom;
		}

		private void setBloomItensityDefault()
		{
			// Eases from the current intensity back to the captured level over 0.3 s. There is no
			// oncomplete, so the flash cycle ends here.
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				BloomItensityTweenName,
				"from",
				this._imageEffects.bloom.intensity,
				"to",
				this._lastBloomItensityValue,
				"time",
				0.3f,
				"onupdate",
				"setBloomItensityValue",
				"ignoretimescale",
				true
			}));
		}

		private void setBloomTresholdDefault()
		{
			// Starts from the fixed 0.02 that the first threshold tween reached, instead of
			// reading the current value.
			iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
			{
				"name",
				BloomTresholdTweenName,
				"from",
				0.02f,
				"to",
				this._lastBloomTresholdValue,
				"time",
				0.3f,
				"onupdate",
				"setBloomTresholdValue",
				"ignoretimescale",
				true
			}));
		}

		public void setDefaultBloom()
		{
			this.stopBloomTweens();
			// Both last values stay at -1 until a flash has captured them. Until then the defaults
			// are not written, and only the tweens are stopped.
			if (this._lastBloomItensityValue > -1f && this._lastBloomTresholdValue > -1f)
			{
				this.setBloomItensityValue(this._defaultBloomItensityValue);
				this.setBloomTresholdValue(this._defaultBloomTresholdValue);
			}
		}

		private void stopBloomTweens()
		{
			iTween.StopByName(base.gameObject, BloomItensityTweenName);
			iTween.StopByName(base.gameObject, BloomTresholdTweenName);
		}

		private void changeBattleUIVisible(bool isVisible, float duration = 0.5f)
		{
			// Asking for the current state does nothing. _isBattleUIShowed starts true, so the
			// first show request is skipped and the first hide is animated.
			if (this._isBattleUIShowed == isVisible)
			{
				return;
			}
			IGUIAnimation guiAnimation = this._guiAnimation;
			// All three panels slide vertically by their own offsets: -1000 for initiative, -250
			// for rage and -1500 for autobattle. The autobattle panel moves only while autobattle
			// is active.
			SlidingSettings settings = new SlidingSettings
			{
				target = this.initiativePanel.gameObject,
				slideIn = isVisible,
				horizontal = false,
				time = duration,
				offset = -1000f
			};
			guiAnimation.slideObject(settings);
			IGUIAnimation guiAnimation2 = this._guiAnimation;
			settings = new SlidingSettings
			{
				target = this.rageBar.gameObject,
				slideIn = isVisible,
				horizontal = false,
				time = duration,
				offset = -250f
			};
			guiAnimation2.slideObject(settings);
			if (this._autobattleActive)
			{
				IGUIAnimation guiAnimation3 = this._guiAnimation;
				settings = new SlidingSettings
				{
					target = this.autobattlePanel.gameObject,
					slideIn = isVisible,
					horizontal = false,
					time = duration,
					offset = -1500f
				};
				guiAnimation3.slideObject(settings);
			}
			this._isBattleUIShowed = isVisible;
		}

		public void startBattle()
		{
			this.cameraShaker.startShake();
		}

		public void removeAllPortraits()
		{
			this.initiativePanel.clearPortraits();
		}

		public void createPortrait(int heroNum, GOHero hero, string appendId = "")
		{
			// Dead heroes get no portrait. Each living hero turns battleUI back on.
			if (!hero.IsLive)
			{
				return;
			}
			this.battleUI.SetActive(true);
			BattlePortrait bp = this.initiativePanel.addPortrait(heroNum, hero.HeroName, hero.BaseMaxHealth, hero.CurrentHealth, hero.Side, hero.SpecialAbility.AbilityName, appendId);
			bp.setEnhancement(hero.EnhanceLevel, hero.Rarity);
			bp.setLevel(hero.Level);
			bp.setRarity(hero.Rarity);
			if (bp != null && hero.Side == HeroSide.Player)
			{
				// Player portraits raise onUseAbility with the heroNum captured by this delegate.
				bp.onButtonClick += delegate()
				{
					if (this.onUseAbility != null)
					{
						this.onUseAbility(heroNum);
					}
				};
			}
		}

		public void setRageValue(bool isPlayer, float rageValue, string rageDescription)
		{
			if (this.rageBar.showParticle && rageValue > this.rageBar.value)
			{
				float sizeWidth = this.rageBar.GetComponent<RectTransform>().rect.width;
			}
			// The value and description are passed on to the rage bar.
			this.rageBar.setRageValue(rageValue, rageDescription);
		}

		private void rageTweenComplete(RageBar bar)
		{
			// When a rage tween ends below the maximum, particles under the rage bar are stopped.
			// At full rage they keep playing.
			if (bar.showParticle && this.rageBar.value < this.rageBar.maxValue)
			{
				this._particlePlayer.stopAllParticles(this.rageBar.transform);
			}
		}

		public void damaged()
		{
		}

		private void changeLetterboxVisible(bool toVisible)
		{
			// _checkUnletterbox gates double-click detection in Update, the back button and
			// background clicks. It also shifts the modification banner.
			this._checkUnletterbox = toVisible;
			if (toVisible)
			{
				this._gameEffects.letterboxing(0.5f, true, null);
				return;
			}
			this._gameEffects.unLetterboxing(0.5f, null);
		}

		public void unLetterboxing(Action unletterboxingAction)
		{
			// The screen fades out, letterboxing is removed instantly while the fader covers it,
			// the faders hide and the action runs. unletterboxingAction is called without a null
			// check.
			this._gameEffects.showFader(true, null, delegate()
			{
				this._gameEffects.unLetterboxing(0f, null);
				this._gameEffects.hideFaders(null, null);
				unletterboxingAction();
			});
		}

		public void showTactics(BattleTacticExtension[] tacticsData)
		{
			this._tacticShowed = true;
			this._tacticsData = tacticsData;
			this.tacticsPlaceholder.transform.parent.gameObject.SetActive(true);
			RectTransform rect = this.tacticsPlaceholder.GetComponent<RectTransform>();
			// The height makes room for tacticsData.Length + 1 cells, including the no-tactic
			// entry, plus Length spacings and padding. For example, 2 tactics with 100-unit cells,
			// 10 spacing and 5 + 5 padding give 20 + 300 + 10 = 330. The SizeDelta behaviour grows
			// the rect from zero height to this value.
			float placeholderHeight = this.tacticsPlaceholder.spacing.y * (float)tacticsData.Length + this.tacticsPlaceholder.cellSize.y * (float)(tacticsData.Length + 1) + this.tacticsPlaceholder.padding.top + this.tacticsPlaceholder.padding.bottom;
			float placeholderWidth = rect.rect.width;
			SizeDelta sizeDelta = this.tacticsPlaceholder.GetComponent<Animator>().GetBehaviour<SizeDelta>();
			sizeDelta.target = rect;
			sizeDelta.start = new Vector2(placeholderWidth, 0f);
			sizeDelta.end = new Vector2(placeholderWidth, placeholderHeight);
			rect.sizeDelta = sizeDelta.start;
			// Icons from the previous list are cleared. removeTactics keeps child 0 of the
			// placeholder.
			this.removeTactics();
			// Id -1 is the empty no-tactic choice. Ids from 0 upward index tacticsData, and the
			// objects are named Tactic0, Tactic1 and so on.
			for (int i = -1; i < tacticsData.Length; i++)
			{
				TacticIcon tacticIcon = this.loadTacticTo(this.tacticsPlaceholder.transform);
				// A click goes through selectTactic to tacticSelected(id, true).
				tacticIcon.onUseTactic += this.selectTactic;
				tacticIcon.tacticId = i;
				GUIInfoTactic guiInfoTactic = tacticIcon.GetComponent<GUIInfoTactic>();
				if (i > -1)
				{
					guiInfoTactic.changeInfoVisible(true);
					tacticIcon.show(tacticsData[i].TacticName, tacticsData[i].Level);
					guiInfoTactic.setTactic(tacticsData[i]);
				}
				else
				{
					guiInfoTactic.changeInfoVisible(false);
					tacticIcon.show();
				}
				tacticIcon.name = string.Format("Tactic{0}", i + 1);
			}
			this.overallInitiativePanel.changeSpecialVisible(true);
		}

		public void showCurrentTactic(BattleTacticExtension tacticData, bool isPlayer)
		{
			// Existing children of the holder are left in place, and removeCurrentTactic is what
			// clears them. Enemy icons hide all info, and a null tacticData shows an empty icon.
			TacticIcon tacticIcon = this.loadTacticTo(isPlayer ? this.currentTacticPlayer : this.currentTacticEnemy);
			GUIInfoTactic guiInfoTactic = tacticIcon.GetComponent<GUIInfoTactic>();
			if (tacticData != null)
			{
				guiInfoTactic.setTactic(tacticData);
				if (isPlayer)
				{
					guiInfoTactic.changeInfoVisible(true);
				}
				else
				{
					guiInfoTactic.hideAllInfo();
				}
				tacticIcon.show(tacticData.TacticName, tacticData.Level);
			}
			else
			{
				if (isPlayer)
				{
					guiInfoTactic.changeInfoVisible(false);
				}
				else
				{
					guiInfoTactic.hideAllInfo();
				}
				tacticIcon.show();
			}
			if (isPlayer)
			{
				Animator animator = tacticIcon.GetComponent<Animator>();
				animator.SetTrigger("TacticBackAppeared");
			}
			RectTransform rectTransform = tacticIcon.GetComponent<RectTransform>();
			// The pivot x is 0 for the player and 1 for the enemy, anchored at the holder's
			// origin, so the two icons extend in opposite directions.
			rectTransform.pivot = new Vector2((float)(isPlayer ? 0 : 1), 0f);
			rectTransform.anchoredPosition = Vector3.zero;
		}

		private void tacticSelected(int id, bool isSelected)
		{
			// Ignored unless the list is showing, so a timeout after a pick or a second click does
			// nothing.
			if (!this._tacticShowed)
			{
				return;
			}
			if (this.onTacticSelected != null)
			{
				this.onTacticSelected(id, isSelected);
			}
			this.overallInitiativePanel.changeSpecialVisible(false);
			this.hideTactics(id);
		}

		private TacticIcon loadTacticTo(Transform parent)
		{
			// The clone comes from an inactive template, so it must be activated after it is
			// attached to its parent.
			TacticIcon tacticIcon = GUIUtils.dupe<TacticIcon>(this._tacticIconPrefab);
			tacticIcon.setIconsCache(this._tacticSprites);
			tacticIcon.transform.SetParent(parent);
			tacticIcon.gameObject.SetActive(true);
			return tacticIcon;
		}

		public void tacticsTimeout()
		{
			// Reports -1 with isSelected false. Picking the empty icon reports -1 with true.
			this.tacticSelected(-1, false);
		}

		private void hideTactics(int selectedTactic)
		{
			this.removeTactics();
			this.tacticsPlaceholder.transform.parent.gameObject.SetActive(false);
			// -1, from a timeout or the empty option, shows an empty current tactic. Any other id
			// indexes the stored data.
			BattleTacticExtension tacticData = (selectedTactic <= -1) ? null : this._tacticsData[selectedTactic];
			this.showCurrentTactic(tacticData, true);
			this._tacticShowed = false;
		}

		public void setCurrentTactic(string imageName, bool isPlayer, BattleTacticExtension tacticData)
		{
			// For the player side this clears both current-tactic holders.
			if (isPlayer)
			{
				this.removeCurrentTactic(false);
			}
		}

		private void removeTactics()
		{
			// The loop stops at index 1, so the first child of the placeholder is never destroyed.
			// Counting down keeps indices valid while destroying.
			for (int i = this.tacticsPlaceholder.transform.childCount - 1; i >= 1; i--)
			{
				UnityEngine.Object.Destroy(this.tacticsPlaceholder.transform.GetChild(i).gameObject);
			}
		}

		public void removeCurrentTactic(bool hideBack = false)
		{
			for (int i = this.currentTacticPlayer.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(this.currentTacticPlayer.GetChild(i).gameObject);
			}
			for (int j = this.currentTacticEnemy.childCount - 1; j >= 0; j--)
			{
				UnityEngine.Object.Destroy(this.currentTacticEnemy.GetChild(j).gameObject);
			}
			if (hideBack)
			{
				// hideBack hides the tactics grid itself, not its parent container.
				this.tacticsPlaceholder.gameObject.SetActive(false);
			}
		}

		public override void onBackButton()
		{
			// Back works only outside letterbox mode, while surrender is allowed and no surrender
			// dialog is held. It flashes the button and opens the confirmation dialog at once.
			if (!this._checkUnletterbox && this._canShowSurrenderButton && this._surrenderMsgBox == null)
			{
				this.showSurrenderButton();
				this.onSurrenderButtonClick();
			}
		}

		private void battleStartHandler()
		{
			if (this.onBattleStart != null)
			{
				this.onBattleStart();
			}
		}

		private IEnumerator startDelay()
		{
			yield return null;
			yield return null;
			if (this.onBattleStart != null)
			{
				this.onBattleStart();
			}
			yield break;
		}

		public void selectTactic(int id)
		{
			this.tacticSelected(id, true);
		}

		public void blinkFader(float time, Action onFadeIn)
		{
			this._gameEffects.showFader(true, new float?(time), delegate()
			{
				if (onFadeIn != null)
				{
					onFadeIn();
				}
				this._gameEffects.hideFaders(new float?(time), null);
			});
		}

		public void battleUIToggle()
		{
		}

		public void cheatWinClick()
		{
		}

		public void speedUp()
		{
			// Cycles the index 0 → 1 → 2 → 0 through 1×, 1.5× and 2×. After a speed of 0 has set
			// the index to -1, the next press gives index 0 (1×).
			this._currentAutobattleSpeedIndex++;
			if (this._currentAutobattleSpeedIndex >= this.AutobattleSpeed.Length)
			{
				this._currentAutobattleSpeedIndex = 0;
			}
			this.changeSpeed(this.AutobattleSpeed[this._currentAutobattleSpeedIndex]);
		}

		public void changeSpeed(float speed)
		{
			if (this.onChangeSpeed != null)
			{
				this.onChangeSpeed(speed);
			}
			// A speed of 0 sets the index to -1, so refreshPlayAutobattleButton turns off every
			// play element.
			if (speed == 0f)
			{
				this._currentAutobattleSpeedIndex = -1;
			}
			this.refreshPlayAutobattleButton();
		}

		public void autobattleSkip()
		{
			if (this.onAutobattleSkip != null)
			{
				this.onAutobattleSkip();
			}
		}

		private void refreshPlayAutobattleButton()
		{
			for (int i = 0; i < this.autobattlePlayElements.Length; i++)
			{
				// Element i is active when i is below the index. Index 0 or -1 shows none, and
				// index 2 shows elements 0 and 1.
				this.autobattlePlayElements[i].SetActive(i < this._currentAutobattleSpeedIndex);
			}
		}

		public void onSurrenderButtonClick()
		{
			MessageBoxWindow.Params p = new MessageBoxWindow.Params
			{
				titleLocale = string.Empty,
				descriptionLocale = "dialog/message/description/want_surrender",
				okButtonLocale = "dialog/general/button/yes",
				cancelButtonLocale = "dialog/general/button/no",
				buttonType = MessageBoxWindow.ButtonsType.OkCancel
			};
			// The dialog is kept so that onBackButton won't open a second one and
			// closeAllMessageBoxes can close it. Only the Yes button raises onSurrender.
			this._surrenderMsgBox = SimpleWarningWindow.show(p, new Action(this.onSurrenderConfirm));
		}

		private void onSurrenderConfirm()
		{
			if (this.onSurrender != null)
			{
				this.onSurrender();
			}
		}

		public void onBackgroundClick()
		{
			// A background click only flashes the surrender button. It never opens the dialog.
			if (this._checkUnletterbox || !this._canShowSurrenderButton)
			{
				return;
			}
			this.showSurrenderButton();
		}

		private void closeAllMessageBoxes()
		{
			if (this._surrenderMsgBox != null)
			{
				this._surrenderMsgBox.close();
			}
		}

		public BattleCameraShaker cameraShaker;

		public GameObject battleUI;

		public HeroesManager heroesManagerGO;

		public GestureManagerView gestureManagerGO;

		public SequenceLoader sequenceLoaderGO;

		public HeroesHealthPanel overallInitiativePanel;

		public RageBar rageBar;

		public Transform autobattlePanel;

		public ParticleSystem specialParticle;

		[SerializeField]
		private TacticIcon _tacticIconPrefab;

		[SerializeField]
		private Button _speedUpButton;

		[SerializeField]
		private Button _cheatWinButton;

		public Canvas uiCanvas;

		public GridLayoutGroup tacticsPlaceholder;

		public Transform currentTacticPlayer;

		public Transform currentTacticEnemy;

		private readonly LazyInjection<IScreenManager> _screenManager = new LazyInjection<IScreenManager>();

		private readonly LazyInjection<Core.IEventDispatcher> _eventDispatcher = new LazyInjection<Core.IEventDispatcher>();

		private readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();

		private readonly LazyInjection<IGUIManager> _guiManager = new LazyInjection<IGUIManager>();

		private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();

		public Color blinkColorPlayer;

		public Color blinkColorAI;

		public GameObject[] autobattlePlayElements;

		public Animator modificationAnimator;

		public Image modificationImage;

		public TextMeshProUGUI modificationName;

		public Animator surrenderAnimator;

		private IScheduler _scheduler;

		private IResourceManager _resourceManager;

		private IGUIAnimation _guiAnimation;

		private IParticlePlayer _particlePlayer;

		private IPlatformStuff _platform;

		private IGameEffects _gameEffects;

		/// <summary>
		/// Starts true, matching panels that are on screen when the screen loads.
		/// </summary>
		private bool _isBattleUIShowed = true;

		public bool isAutofocusDisabled = true;

		private bool _isAutofocus;

		private DofAutofocus _autofocus;

		private bool _hasWaitedForReady;

		private float _camNearValueTemp;

		private bool _tacticShowed;

		private BattleTacticExtension[] _tacticsData;

		private bool _autobattleActive;

		private bool _canShowSurrenderButton;

		private MessageBoxWindow _surrenderMsgBox;

		private Sprite[] _tacticSprites;

		private float _defaultBloomItensityValue;

		private float _defaultBloomTresholdValue;

		private int _currentAutobattleSpeedIndex;

		private ImageEffects _imageEffects;

		/// <summary>
		/// Starts at PositiveInfinity so the first click can never complete a double click. A value
		/// of 0 means no click is waiting.
		/// </summary>
		private float _lastClickTime = float.PositiveInfinity;

		private string _modification;

		private const string LogTag = "BattleScreen";

		private const string SpecialIconsPath = "GUI/Sprites/SpecialIcons/icon_{0}";

		private const string RageHighlightPath = "Effects/GUI/RageBarHighlight";

		private const string FullRageHighlightPath = "Effects/GUI/RageBarFullHighlight";

		private const string SpecialHighlightPath = "Effects/GUI/SpecialIconHighlight";

		private const string ModifierIconsPath = "GUI/Sprites/icon_modifiers";

		/// <summary>
		/// speedUp steps through these values in order and wraps around.
		/// </summary>
		private readonly float[] AutobattleSpeed = new float[]
		{
			1f,
			1.5f,
			2f
		};

		private bool _checkUnletterbox;

		private Sprite[] __modifierSprites;

		private const float NearCamSetting = -500f;

		private const string BloomItensityTweenName = "BloomItensityTween";

		private const string BloomTresholdTweenName = "BloomTresholdName";

		/// <summary>
		/// -1 is the marker for no flash having captured values yet, and setDefaultBloom checks for
		/// it.
		/// </summary>
		private float _lastBloomItensityValue = -1f;

		private float _lastBloomTresholdValue = -1f;
	}
}
