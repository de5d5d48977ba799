/*
 * Extends the reward item with a check mark that takes the place of the amount text when showCheck
 * is true. The amount is still formatted by the base update first.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

namespace GameGUI
{
	public class RewardItemWithCheck : RewardItem
	{
		[SerializeField] GameObject _check;

		public void update(int rewardCount, bool showCheck)
		{
			base.update(rewardCount, null);

			_text.gameObject.SetActive(!showCheck);
			_check.SetActive(showCheck);
		}
	}
}
