/*
 * Drives the pop-up action menu shown beside a selected hero portrait. show() picks the buttons
 * the hero qualifies for and lays the menu out around the portrait. Choosing an action swaps the
 * side panel for a confirmation subpanel that holds the price, using a stack of panels that is
 * advanced when the "PanelHidden" animator parameter is set. A repeating timer task keeps the skip
 * price and its label current while the skip button is visible. Update() flips the panels to
 * whichever side suits the portrait's screen position, and a click outside the menu hides it.
 */
using Common;
using Core;
using Data;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using GameGUI.Widgets;
using Platform;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroCollection
{
	public class HeroPortraitContextMenu : HeroPortraitInfoMenu
	{
		/// <summary>
		/// State keys passed to showSubpanel; only these two change its behaviour, and any other
		/// key is treated as a plain single-payment subpanel.
		/// </summary>
		private const string EnhanceState = "enhance";
		private const string SkipState = "skip";

		[SerializeField]
		private GameObject _sidePanel;

		[SerializeField]
		private GameObject _sideSubpanel;

		[SerializeField]
		private Button _skipButton;

		[SerializeField]
		private Button _upgradeButton;

		[SerializeField]
		private Button _enhanceButton;

		[SerializeField]
		private Button _upgradeGearButton;

		[SerializeField]
		private Button _subPanelOkButton;

		[SerializeField]
		private Button _subPanelOkButtonTwo;

		[SerializeField]
		private Button _subPanelCancelButton;

		[SerializeField]
		private Text _restoreTimer;

		[SerializeField]
		private Text _restoreText;

		[SerializeField]
		private Text _upgradeText;

		[SerializeField]
		private Text _enhanceText;

		private readonly LazyInjection<ITimer> _timer = new LazyInjection<ITimer>();

		private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

		private readonly LazyInjection<GameGUI.Windows.Gear.IGearModel> _gearModel = new LazyInjection<GameGUI.Windows.Gear.IGearModel>();

		private readonly LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();

		private readonly LazyInjection<Game.IHeroesLibrary> _heroesLibrary = new LazyInjection<Game.IHeroesLibrary>();

		private readonly LazyInjection<IHeroCollectionModel> _heroCollectionModel = new LazyInjection<IHeroCollectionModel>();

		/// <summary>
		/// Top of the stack is the panel currently shown; show() resets it so the side panel is the
		/// bottom and only entry.
		/// </summary>
		private Stack<GameObject> _panels = new Stack<GameObject>();

		private PayElement _payElement;

		private PayElement _payElementSecond;

		private GUILocalized _localization;

		private ITimerTask _refreshSkipPriceTask;

		/// <summary>
		/// Last portrait position the layout was computed for; null forces Update to recompute on
		/// the next frame.
		/// </summary>
		private Vector3? _portraitLocalPosition;

		/// <summary>
		/// Set through the "one_element_interactive_lock" event; while true, outside clicks do not
		/// close the menu.
		/// </summary>
		private bool _oneElementInteractiveLock;

		public event Action onHidden;

		private PlayerHero hero
		{
			get
			{
				return (PlayerHero)portrait.hero;
			}
		}

		public HeroPortraitContextMenu()
		{
		}

		private void Awake()
		{
			this._payElement = this._subPanelOkButton.GetComponent<PayElement>();
			this._payElementSecond = this._subPanelOkButtonTwo.GetComponent<PayElement>();
			this._localization = base.GetComponent<GUILocalized>();
			this.initButtonsActions();
			this.initTransitionColor(new GameObject[] { this._infoButton.gameObject, this._upgradeButton.gameObject, this._enhanceButton.gameObject, this._upgradeGearButton.gameObject, this._skipButton.gameObject, this._subPanelOkButton.gameObject, this._subPanelOkButtonTwo.gameObject, this._subPanelCancelButton.gameObject });
			GUIUtils.sort(base.gameObject.getOrAddComponent<Canvas>(), GUIConstant.Sorting.hero_portaitInfoContextMenu);
			GUIUtils.sort(this._infoButton.gameObject.getOrAddComponent<Canvas>(), GUIConstant.Sorting.hero_portrait_info_button);
			// Every 1000 timer units, refreshes the skip price and chooses the label key:
			// "on_duty" if the hero is on duty, otherwise "skip", or "skip_free" when the price is
			// null. It does nothing while the menu or skip button is inactive or no hero is set.
			this._refreshSkipPriceTask = this._timer.instance.create(1000, true, (ITimerTask x) => {
				if (!base.gameObject.activeSelf || !this._skipButton.gameObject.activeSelf || this.portrait == null || this.hero == null)
				{
					return;
				}
				this._payElement.required = this._heroCollectionModel.instance.skipRecoverPrice(this.hero);
				string str = (!this.hero.isOnDuty() ? (this._payElement.required != null ? "skip" : "skip_free") : "on_duty");
				this._localization.translate(str, this._restoreText, new object[0]);
			});
			// Advances the panel stack when PanelHidden is set: with the side panel on top, the
			// subpanel is pushed and the skip button hidden; otherwise the top is popped and the
			// skip button shown again. The old top is deactivated and the new top activated.
			base.GetComponent<GameGUI.Animations.AnimatorController>().onParameterSet += delegate(GameGUI.Animations.AnimatorParameter parameter)
			{
				if (parameter.name != "PanelHidden")
				{
					return;
				}

				GameObject gameObject = this._panels.Peek();
				if (gameObject == this._sidePanel)
				{
					this._skipButton.GetComponent<Animator>().SetBool("Shown", false);
					this._panels.Push(this._sideSubpanel);
				}
				else
				{
					this._skipButton.GetComponent<Animator>().SetBool("Shown", true);
					this._panels.Pop();
				}
				gameObject.SetActive(false);
				this._panels.Peek().SetActive(true);
			};
			TheGame.ioc.getClass<IEventDispatcher>(false).addEventListener("one_element_interactive_lock", (object value) => {
				this._oneElementInteractiveLock = (bool)value;
			});
		}

		private void OnDestroy()
		{
			this._timer.instance.remove(this._refreshSkipPriceTask);
		}

		private void OnDisable()
		{
			// Stops the restore countdown and gives up the portrait's raised sorting before
			// listeners of onHidden run.
			this._guiTimer.instance.tryRemoveTimer(this._restoreTimer);
			this.resetPortraitCanvas();
			if (this.onHidden != null)
			{
				this.onHidden();
			}
		}

		private void Update()
		{
			// Recomputes layout only when the portrait has moved. Depending on the sign of the
			// negated screen position, both panels get anchored to the right edge and grow
			// rightward, or to the left edge and grow leftward.
			if (this._portraitLocalPosition != this.portrait.transform.localPosition)
			{
				this._portraitLocalPosition = this.portrait.transform.localPosition;
				Vector2 screenPosition = -GUIUtils.getScreenPosition(this.portrait.GetComponent<RectTransform>(), null);
				bool x = screenPosition.x < 0f;
				RectTransform component = this._sidePanel.GetComponent<RectTransform>();
				RectTransform rectTransform = this._sideSubpanel.GetComponent<RectTransform>();
				component.anchorMin = rectTransform.anchorMin = new Vector2((!x ? 0f : 1f), 0f);
				component.anchorMax = rectTransform.anchorMax = new Vector2((!x ? 0f : 1f), 1f);
				component.pivot = rectTransform.pivot = new Vector2((!x ? 1f : 0f), 0.5f);
				component.anchoredPosition = (rectTransform.anchoredPosition = Vector2.zero);
				// The parent captured before GUIUtils.defaults is restored after it, so the call's
				// effect on parenting does not stick.
				Transform parent = base.transform.parent;
				GUIUtils.defaults(this, this.portrait.transform, null);
				base.transform.SetParent(parent);
			}
			if (!Input.GetMouseButtonDown(0) || this._oneElementInteractiveLock)
			{
				return;
			}

			// A click counts as outside when no raycast hit under this menu's raycasters belongs
			// to a HeroPortraitContextMenu.
			List<BaseRaycaster> list = new List<BaseRaycaster>(base.GetComponentsInChildren<GraphicRaycaster>());
			bool clickedOutside = !GUIUtils.isPointerOver(list, (GameObject go) => {
				return go.GetComponentInParent<HeroPortraitContextMenu>() != null;
			});
			if (clickedOutside)
			{
				this.hide();
			}
		}

		public void show(HeroPortrait portrait)
		{
			base.gameObject.SetActive(true);
			this._panels.Clear();
			this._panels.Push(this._sidePanel);
			this._sidePanel.gameObject.SetActive(true);
			this._sideSubpanel.gameObject.SetActive(false);
			this.init(portrait);

			bool isUpgradable;
			bool isEnhanceable;
			bool isSkippable;
			int enhanceNeedLevel;
			// isSkippable is checked before the on-duty case below, so a live countdown wins when
			// both hold.
			this._heroCollectionModel.instance.heroChangeable(this.hero, out isUpgradable, out isEnhanceable, out enhanceNeedLevel, out isSkippable);
			int secondsToFullStamina = (int)this._heroCollectionModel.instance.timeUntilFullStamina(this.hero);
			bool isRecoveringOnDuty = secondsToFullStamina > 0 && this.hero.isOnDuty();
			this._upgradeButton.gameObject.SetActive(isUpgradable);
			this._enhanceButton.gameObject.SetActive(isEnhanceable);
			this._upgradeGearButton.gameObject.SetActive(this._gearModel.instance.canFuse(this.hero.gear_level, this._gearModel.instance.wrapHeroGear(this.hero.goHero)));
			// The skip button is shown either to pay for recovery or, disabled, to show an on-duty
			// hero's remaining recovery time.
			this._skipButton.gameObject.SetActive(isSkippable || isRecoveringOnDuty);
			// Runs the refresh task once immediately so the price and label are right before its
			// first scheduled tick.
			this._refreshSkipPriceTask.method(this._refreshSkipPriceTask);
			this._localization.translate((this.hero.l == 0) ? "unlock" : "upgrade", this._upgradeText, new object[0]);
			this._localization.translate(this._enhanceText, new object[0]);
			// The localized enhance text is a format string filled with the next level; a hero at
			// enhance level 2 shows the string for level 3.
			this._enhanceText.text = string.Format(this._enhanceText.text, this.hero.getEnhanceLevelString(this.hero.enhanceLevel + 1));
			this._infoButton.GetComponent<Animator>().SetBool("Shown", true);
			this._skipButton.GetComponent<Animator>().SetBool("Shown", isSkippable || isRecoveringOnDuty);
			if (isSkippable)
			{
				this._guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(this._restoreTimer, secondsToFullStamina));
				this._restoreTimer.color = Color.white;
				this._skipButton.interactable = true;
			}
			else if (isRecoveringOnDuty)
			{
				this._restoreTimer.text = TimeFormatter.formatTimeMedium(secondsToFullStamina);
				this._restoreTimer.color = GUIConstant.ColorFreeze;
				this._skipButton.interactable = false;
			}
			this._infoButton.transform.localPosition += Vector3.one;
			this._infoButton.transform.localPosition -= Vector3.one;
			this.setGroupAlphaZero(new Button[] { this._infoButton, this._skipButton, this._upgradeButton, this._enhanceButton, this._upgradeGearButton, this._subPanelOkButton, this._subPanelOkButtonTwo, this._subPanelCancelButton });
		}

		private void init(HeroPortrait portrait)
		{
			// Resetting before the portrait is replaced clears override sorting on the previous
			// portrait, not the new one.
			this.resetPortraitCanvas();
			this.portrait = portrait;
			GUIUtils.sort(portrait.gameObject.getOrAddComponent<Canvas>(), GUIConstant.Sorting.hero_portraitInfoContextMenuTargeObject);
			// Clearing the cached position makes the next Update lay the panels out around the new
			// portrait.
			this._portraitLocalPosition = null;
		}

		private void resetPortraitCanvas()
		{
			if (this.portrait == null)
			{
				return;
			}
			this.portrait.GetComponent<Canvas>().overrideSorting = false;
		}

		private void animateHide(GameObject panel)
		{
			// With no Animators under the panel, PanelHidden is set at once so the stack still
			// advances; otherwise only Shown is cleared, and the swap waits until PanelHidden is
			// set on the AnimatorController.
			Animator[] componentsInChildren = panel.GetComponentsInChildren<Animator>();
			if (componentsInChildren.Length == 0)
			{
				base.GetComponent<GameGUI.Animations.AnimatorController>().setParameter(GameGUI.Animations.AnimatorParameter.triggerring("PanelHidden"), true);
				return;
			}
			Animator[] array = componentsInChildren;
			for (int i = 0; i < array.Length; i++)
			{
				Animator animator = array[i];
				animator.SetBool("Shown", false);
			}
		}

		private void showSubpanel(string state, RecompenseHelper price, Action<string> action)
		{
			// The skip price only keeps refreshing while the skip subpanel is open; other
			// subpanels freeze it.
			if (state == SkipState)
			{
				this._refreshSkipPriceTask.start();
			}
			else
			{
				this._refreshSkipPriceTask.suspend();
			}
			// Only the enhance state shows the second pay button, and the cancel label size and
			// pay button spacing change with it.
			bool active = state == EnhanceState;
			this._subPanelOkButtonTwo.gameObject.SetActive(active);
			this._subPanelCancelButton.GetComponentInChildren<Text>().fontSize = ((!active) ? 54 : 36);
			this._subPanelOkButton.GetComponentInChildren<VerticalLayoutGroup>().spacing = (float)((!active) ? 20 : -4);
			this._payElement.required = price;
			// The payment success callback reads the hero at click time and passes its id to the
			// chosen action.
			this._payElement.onClickedCheckSuccess = delegate
			{
				action(this.hero.id);
			};
			// Hiding the side panel is what brings up the subpanel, through the PanelHidden
			// handler in Awake.
			this.animateHide(this._sidePanel);
		}

		private void setGroupAlphaZero(params Button[] buttons)
		{
			foreach (Button button in buttons)
			{
				button.GetComponent<CanvasGroup>().alpha = 0f;
			}
		}

		private void initButtonsActions()
		{
			// The info button has two listeners, onInfo and then hide(), run in the order added.
			this._infoButton.onClick.AddListener(delegate
			{
				base.onInfo(this.hero.id);
			});
			this._upgradeButton.onClick.AddListener(delegate
			{
				this.showSubpanel((!this.hero.isLocked()) ? "upgrade" : "unlock", this.hero.goHero.UpgradePrice, new Action<string>(this._heroCollectionModel.instance.upgrade));
			});
			this._enhanceButton.onClick.AddListener(delegate
			{
				this.showSubpanel(EnhanceState, this.hero.goHero.EnhancePremiumPrice, delegate(string id)
				{
					this._heroCollectionModel.instance.enhance(id, Recompense.premium);
				});
				// Enhance offers two payments: the first pay element charges the premium price and
				// the second the battle points price, each calling enhance with its own currency.
				this._payElementSecond.required = this.hero.goHero.EnhanceBattlePointsPrice;
				this._payElementSecond.onClickedCheckSuccess = delegate
				{
					this._heroCollectionModel.instance.enhance(this.hero.id, Recompense.battle_points);
				};
			});
			this._upgradeGearButton.onClick.AddListener(delegate
			{
				this.showSubpanel("upgrade_gear", this.hero.goHero.UpgradeGearPrice, new Action<string>(this._gearModel.instance.heroFuse));
			});
			this._skipButton.onClick.AddListener(delegate
			{
				this.showSubpanel(SkipState, this._heroCollectionModel.instance.skipRecoverPrice(this.hero), new Action<string>(this._heroCollectionModel.instance.skipRecover));
			});
			this._infoButton.onClick.AddListener(delegate
			{
				this.hide();
			});
			this._subPanelOkButton.onClick.AddListener(delegate
			{
				this.hide();
			});
			this._subPanelOkButtonTwo.onClick.AddListener(delegate
			{
				this.hide();
			});
			this._subPanelCancelButton.onClick.AddListener(delegate
			{
				// Cancel hides only the subpanel, so the stack pops back to the side panel without
				// closing the menu.
				this.animateHide(this._sideSubpanel);
			});
		}
	}
}
