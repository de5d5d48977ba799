/*
 * Shows the cost and stakes of attacking another clan and lets the player pick a preparation time
 * before starting the war. init stores the war settings and stash figures, fills the stash and
 * rating panels, and puts the time slider at its middle. Each slider move turns the slider
 * position into a time between the configured minimum and maximum and reprices the attack. The
 * attack button, wired in Start, raises onClanWarStart with the chosen time, asking for
 * confirmation first when isPreventBornCooldown was set.
 */
using Common;
using Data;
using Game.Auxiliary;
using Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Platform;

namespace GameGUI.Windows.Clan
{
	public class ClanWarStartWindow : GUIDialog
	{
		[SerializeField]
		private TextMeshProUGUI startTime;
		[SerializeField]
		private TextMeshProUGUI subName;
		[SerializeField]
		private RectTransform headBackRect;
		[SerializeField]
		private Image backImg;
		[SerializeField]
		private Slider startSlider;
		[SerializeField]
		private CurrencyItem startPrice;

		[SerializeField]
		private RewardPanel stashAmount;

		[SerializeField]
		private RewardPanel stashFightFor;

		[SerializeField]
		private RewardPanel myClanStash;

		[SerializeField]
		private RewardPanel ratingOnWin;

		[SerializeField]
		private RewardPanel ratingOnLoose;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private PayElement attackButton;

		[SerializeField]
		private GUILocalized guiLocalized;

		private ClanSettings.ClanWarData _warData;

		private int _targetClanStash;

		private int _currentTime;

		private bool _isPreventBornCooldown;

		private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

		public event System.Action<int> onClanWarStart;

		protected override void Start()
		{
			base.Start();
			backImg.sprite = GUIUtils.getBundledSprite(this._resourceManager.instance, "Stash", "Stash_bkg");
			startSlider.onValueChanged.AddListener(startSliderChange);
			cancelButton.onClick.AddListener(delegate
			{
				close();
			});
			// Assigning replaces any earlier handler on the button. With the protection flag set,
			// the war starts only from the message's confirm callback; otherwise it starts at
			// once.
			attackButton.onClickedCheckSuccess = delegate
			{
				if (_isPreventBornCooldown)
				{
					MessageBoxWindow.showMessage("dialog/message/description/protection_warning", delegate
					{
						if (this.onClanWarStart != null)
						{
							this.onClanWarStart(_currentTime);
						}
						close(true, true);
					}, true);
				}
				else
				{
					if (this.onClanWarStart != null)
					{
						this.onClanWarStart(_currentTime);
					}
					close();
				}
			};
			if (guiLocalized != null)
			{
				guiLocalized.translate("enemy", subName);
				if (headBackRect != null)
				{
					GUIUtils.updateTitleSize(headBackRect, subName);
				}
			}
		}

		public void init(ClanSettings.ClanWarData warData, int clanStash, int targetClanStash, int attackerRating, int targetRating, bool isPreventBornCooldown)
		{
			_warData = warData;
			_targetClanStash = targetClanStash;
			_isPreventBornCooldown = isPreventBornCooldown;
			stashAmount.setRewards(new RecompenseHelper
			{
				clan_points = targetClanStash
			});
			stashFightFor.setRewards(new RecompenseHelper
			{
				clan_points = stashChange()
			});
			myClanStash.setRewards(new RecompenseHelper
			{
				clan_points = clanStash
			});
			int num = ratingChange(attackerRating, targetRating);
			// The sign is added only to a nonzero change, so zero shows as a plain 0. The loss
			// panel below swaps the two ratings, so the target is treated as the winner.
			ratingOnWin.setRewardFormat((num != 0) ? "+{0}" : "{0}");
			ratingOnWin.setRewards(new RecompenseHelper
			{
				clan_rating = num
			});
			int num2 = ratingChange(targetRating, attackerRating);
			ratingOnLoose.setRewardFormat((num2 != 0) ? "-{0}" : "{0}");
			ratingOnLoose.setRewards(new RecompenseHelper
			{
				clan_rating = num2
			});
			startPrice.show(Currency.Type.clan_points);
			// Setting the value raises no event when it is already 0.5, and Start may not have
			// added the listener yet. Calling the handler directly makes the time and price show
			// either way.
			startSlider.value = 0.5f;
			startSliderChange(0.5f);
		}

		private void startSliderChange(float newValue)
		{
			// E.g. with a minimum of 3600 and a maximum of 7200 seconds, 0.5 gives 5400. Lerp
			// clamps the position to 0..1 and the cast truncates. The displayed time is one second
			// less than the time sent on attack.
			this._currentTime = (int)Mathf.Lerp((float)this._warData.min_prepared_time, (float)this._warData.max_prepared_time, newValue);
			this.startTime.text = TimeFormatter.formatTimeVerbose(this._currentTime - 1, true);
			int attackCost = this.getAttackCost(this._currentTime);
			this.startPrice.set(attackCost);
			this.attackButton.requiredClanStash = attackCost;
		}

		private int getAttackCost(int preparedTime)
		{
			// Cost = target stash * (coef1 * minutes^coef2 + coef3), never below
			// clan_attack_cost_min, where minutes is the preparation time rounded to whole
			// minutes. E.g. stash 1000, coef1 0.01, coef2 1, coef3 0.1 and 5400 s (90 min) give
			// 1000*(0.9+0.1) = 1000.
			return Mathf.RoundToInt(Mathf.Max((float)this._targetClanStash * (this._warData.clan_attack_coef_1 * Mathf.Pow((float)Mathf.RoundToInt((float)preparedTime / 60f), this._warData.clan_attack_coef_2) + this._warData.clan_attack_coef_3), (float)this._warData.clan_attack_cost_min));
		}

		private int ratingChange(int winnerRating, int looserRating)
		{
			// Computes coef1 * atan(coef2 * loser rating) * (coef3 * winner rating + coef4)^coef5
			// and rounds it. The arctangent keeps the loser rating's factor below pi/2 however
			// large that rating grows.
			return Mathf.RoundToInt(this._warData.rating_steal_coef_1 * Mathf.Atan(this._warData.rating_steal_coef_2 * (float)looserRating) * Mathf.Pow(this._warData.rating_steal_coef_3 * (float)winnerRating + this._warData.rating_steal_coef_4, this._warData.rating_steal_coef_5));
		}

		private int stashChange()
		{
			return MathHelper.captureStashValue(this._targetClanStash, this._warData.stash_steal_coef_1, this._warData.stash_steal_coef_2, this._warData.stash_steal_coef_3);
		}
	}
}
