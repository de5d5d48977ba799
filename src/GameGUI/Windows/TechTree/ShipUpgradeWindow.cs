/*
 * Shows one cabin buff upgrade: name, description, level, bonus percent, icon, requirement rows,
 * timer and action buttons. A presenter calls update to store the buff id and values, and
 * setUpgStatus to choose which buttons and blocks are visible. preUpgrade switches to a preview of
 * next-level values and cancelUpgrade switches back. A confirmed upgrade or skip raises
 * onUpgradeClick or onSkipClick with the stored buff id. Tooltip text is loaded from the buff
 * library on the first tap after each update.
 */
using System;
using System.Collections.Generic;
using Game;
using Game.Auxiliary;
using Game.TechTree;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GameGUI.Windows.TechTree
{
	public class ShipUpgradeWindow : GameplayWindow, IShipUpgradeWindow
	{
		#region const
		protected readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
		protected readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();
		protected readonly LazyInjection<ISimpleLibrary<Buff>> _buffsLibrary = new LazyInjection<ISimpleLibrary<Buff>>();

		private const string CabinNameLoc = "player_tech_tree/cabin/{0}/name";
		private const string CabinDescLoc = "player_tech_tree/cabin/{0}/description";
		/// <summary>
		/// Holds a {0} slot for the level number, filled in setCurrentValuesWindow and
		/// setNextValuesWindow.
		/// </summary>
		private const string LvlLoc = "player_tech_tree/cabin/level";
		private const string ReqNameLoc = "player_tech_tree/cabin/requirements/{0}";

		#endregion

		#region MonoBehaviours

		[SerializeField]
		private TextMeshProUGUI name;

		[SerializeField]
		private TextMeshProUGUI level;

		[SerializeField]
		private TextMeshProUGUI description;

		[SerializeField]
		private Image buffIcon;

		[SerializeField]
		private TextMeshProUGUI buffNum;

		[SerializeField]
		private TimerRound upgradeTimer;

		[SerializeField]
		private GameObject requirementsObj;

		[SerializeField]
		private RectTransform requementsRect;

		[SerializeField]
		private RequementElement requement;

		[SerializeField]
		private Text full;

		[SerializeField]
		private Text upgradeText;

		[SerializeField]
		private GameObject actionsRoot;

		[SerializeField]
		private Button preUpgrade;

		[SerializeField]
		private Button cancelUpgrade;

		[SerializeField]
		private PayElement skipUpgrade;

		[SerializeField]
		private PayElement upgrade;

		[SerializeField]
		private Button upgradeProgress;

		[SerializeField]
		private Button requementFailed;

		[SerializeField]
		private GUILocalized localized;

		[SerializeField]
		private Animator animator;
		#endregion

		private string _tooltipTitle;
		private string _tooltipDescription;

		private string _currentBuffId;

		/// <summary>
		/// Write-only: true hides the whole actions root, false shows it.
		/// </summary>
		public bool isLocked { set { actionsRoot.gameObject.SetActive(!value); } }
		private int _lvl;
		private int _buffBonus;
		private int _nextBuffBonus;

		#region Callback

		public event Action<string> onUpgradeClick;
		public event Action<string> onSkipClick;

		void Start()
		{
			// PayElement raises onClickedCheckSuccess only after its own check passes; these
			// handlers forward the stored buff id.
			upgrade.onClickedCheckSuccess += clickUpgrade;
			skipUpgrade.onClickedCheckSuccess += clickSkip;

			preUpgrade.onClick.RemoveAllListeners();
			preUpgrade.onClick.AddListener(() =>
			{
				setUpgradeActive(true);
			});

			cancelUpgrade.onClick.RemoveAllListeners();
			cancelUpgrade.onClick.AddListener(() =>
			{
				setUpgradeActive(false);
			});
		}

		/// <summary>
		/// Preview values: with _lvl 3 and _nextBuffBonus 15, level shows level 4 and the bonus
		/// shows "+15 %".
		/// </summary>
		public void setNextValuesWindow()
		{
			level.text = string.Format(_localization.instance.localizedOrKey(LvlLoc), _lvl + 1);
			buffNum.text = string.Format("+{0} %", _nextBuffBonus);
		}

		public void setCurrentValuesWindow()
		{
			level.text = string.Format(_localization.instance.localizedOrKey(LvlLoc), _lvl);
			buffNum.text = string.Format("+{0} %", _buffBonus);
		}

		/// <summary>
		/// Must run before any click or tooltip, because those read _currentBuffId; it also resets
		/// the cached tooltip text through attachPopup.
		/// </summary>
		public void update(string buffId, int lvl, int buffBonus, int nextBuffBonus)
		{
			_currentBuffId = buffId;
			_lvl = lvl;
			_buffBonus = buffBonus;
			_nextBuffBonus = nextBuffBonus;

			name.text = _localization.instance.localizedOrKey(string.Format(CabinNameLoc, buffId));
			description.text = _localization.instance.localizedOrKey(string.Format(CabinDescLoc, buffId));
			setCurrentValuesWindow();
			buffIcon.sprite = BuffIconHelper.getSprite(buffId);

			attachPopup();
		}

		/// <summary>
		/// requirementsValues is read in step with the dictionary's enumeration order, so it needs
		/// at least as many items as requements. Each entry gets its own copy of the template row,
		/// with a pass or fail mark taken from the bool.
		/// </summary>
		public void setRequements(Dictionary<string, bool> requements, List<int> requirementsValues)
		{
			if (requements == null || requirementsValues == null)
				requirementsObj.SetActive(false);
			else
			{
				var i = 0;
				foreach (var requirement in requements)
				{
					var requementObj = UnityEngine.Object.Instantiate(requement.gameObject, requementsRect) as GameObject;
					requementObj.transform.localScale = Vector3.one;
					requementObj.SetActive(true);
					RequementElement requementElement = requementObj.GetComponent<RequementElement>();
					// The localized text for each key is itself a format string, and the matching
					// number fills its {0}.
					requementElement.requementText.text = string.Format(_localization.instance.localizedOrKey(string.Format(ReqNameLoc, requirement.Key)), requirementsValues[i++]);
					requementElement.pass.gameObject.SetActive(requirement.Value);
					requementElement.fail.gameObject.SetActive(!requirement.Value);
				}
			}
		}

		public void setUpgStatus(UpgradeStatus status)
		{
			// Each status picks its controls. For example, Progress shows the skip and progress
			// buttons and sets the animator flag, while Lock shows the pay button and requirements
			// and hides the level. cancelUpgrade always starts hidden.
			full.gameObject.SetActive(status == UpgradeStatus.Full || status == UpgradeStatus.AnotherUpgrade);
			skipUpgrade.gameObject.SetActive(status == UpgradeStatus.Progress);
			upgradeProgress.gameObject.SetActive(status == UpgradeStatus.Progress);
			requementFailed.gameObject.SetActive(status == UpgradeStatus.RequementsFail);
			preUpgrade.gameObject.SetActive(status == UpgradeStatus.Upgrade);
			upgrade.gameObject.SetActive(status == UpgradeStatus.Lock);
			cancelUpgrade.gameObject.SetActive(false);

			requirementsObj.SetActive(status == UpgradeStatus.Lock || status == UpgradeStatus.RequementsFail);
			level.gameObject.SetActive(status != UpgradeStatus.Lock && status != UpgradeStatus.RequementsFail);
			if (status == UpgradeStatus.Upgrade || status == UpgradeStatus.Lock)
			{
				// The localization key is the lowercased status name, e.g. Upgrade gives
				// "upgrade".
				upgradeText.text = localized.localized(status.ToString().ToLower(), upgradeText);
			}

			if (status == UpgradeStatus.Full || status == UpgradeStatus.Overload)
			{
				full.text = localized.localized(status.ToString().ToLower(), full);
			}

			animator.SetBool("UpdatedWindow", status == UpgradeStatus.Progress);
		}

		/// <summary>
		/// true shows the pay button and cancelUpgrade, hides preUpgrade and shows next-level
		/// values; false restores the current values.
		/// </summary>
		private void setUpgradeActive(bool isActive)
		{
			upgrade.gameObject.SetActive(isActive);
			cancelUpgrade.gameObject.SetActive(isActive);
			preUpgrade.gameObject.SetActive(!isActive);
			if (isActive)
			{
				setNextValuesWindow();

				// Must come after setNextValuesWindow, because it wraps the text just written in a
				// color tag.
				level.text = string.Format("<color=#06B1E0FF>{0}</color>", level.text);
				buffNum.text = string.Format("<color=#06B1E0FF>{0}</color>", buffNum.text);
			}
			else setCurrentValuesWindow();

			animator.SetBool("PreUpdated", isActive);
		}

		public void setUpgradePrice(RecompenseHelper price)
		{
			upgrade.required = price;
		}

		public void setSkipPrice(RecompenseHelper price)
		{
			skipUpgrade.required = price;
			// Re-enabled whenever a price arrives, since clickSkip disables the button after each
			// skip.
			skipUpgrade.button.interactable = true;
		}

		public void setUpgradeTime(long remain, long duration, Action<TimeSpan> onUpdate)
		{
			upgradeTimer.showRemaining(remain, duration, onUpdate);
		}
		#endregion

		#region ClickUpgradeHandey
		private void clickUpgrade()
		{
			if (onUpgradeClick != null)
				onUpgradeClick(_currentBuffId);
		}

		private void clickSkip()
		{
			if (onSkipClick != null)
				onSkipClick(_currentBuffId);
			// Blocks repeated skips until setSkipPrice enables the button again.
			skipUpgrade.button.interactable = false;
		}
		#endregion

		#region Tooltip

		private void initTextToolTip()
		{
			// The localization group and id come from the buff found under the current id, not
			// from the cabin keys.
			var buff = _buffsLibrary.instance.itemById(_currentBuffId);
			var locGroup = buff.getBuffLocalizationFolderID();
			var locID = buff.getBuffLocalizationID();

			_tooltipTitle = _localization.instance.localizedOrKey(locGroup, locID, "name");
			_tooltipDescription = _localization.instance.localizedOrKey(locGroup, locID, "description");
		}

		private void attachPopup()
		{
			// true includes inactive children. Removing before adding keeps exactly one
			// subscription across repeated update calls.
			var buttonExtended = gameObject.GetComponentInChildren<ButtonExtended>(true);
			// Clearing both fields makes the next showTooltip load text for the new buff.
			_tooltipTitle      = null;
			_tooltipDescription = null;
			buttonExtended.onClickSingle -= showTooltip;
			buttonExtended.onClickSingle += showTooltip;
		}

		private void showTooltip()
		{
			// A null description means the text has not been loaded since the last update.
			if (_tooltipDescription == null)
				initTextToolTip();
			// Each tap loads a tooltip panel under this window and anchors it to the buff icon.
			var tooltip = _guiLoader.instance.loadPanel<Tooltip>(transform);
			var settings = new Tooltip.Settings
			{
				title = _tooltipTitle,
				description = _tooltipDescription,
				appendToGO = buffIcon.gameObject
			};
			tooltip.show(settings);
		}
		#endregion

	}
}
