/*
 * Draws one stage segment of a clan quest bar. A slider shows the main amount, and an overlay
 * image is sized in proportion to show the additional amount. Each call clears the reward panel
 * and builds a single fresh reward item from the prefab.
 */
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

public class ClanQuestProgressPart : MonoBehaviour {
	public Slider slider;
	public Image additionalProgress;
	public Image check;
	public GameObject rewardPanel;
	public RewardItemWithCheck rewardItemPrefab;

	public void setProgress(int max, int main, int additional, int? reward) {
		slider.maxValue = max;
		slider.value = main;

		var width = slider.GetComponent<RectTransform>().rect.width;
		var sizeAdditional = additionalProgress.rectTransform.sizeDelta;
		// The width is a float, so no integer truncation happens. For example, a 200-wide slider
		// with max 50 and additional 10 gives an overlay 40 wide.
		sizeAdditional.x = width * additional / max;
		additionalProgress.rectTransform.sizeDelta = sizeAdditional;

		// Clears every reward item left by an earlier call, so the panel never holds more than the
		// one added below.
		for(int i = rewardPanel.transform.childCount - 1; i >= 0; i--) {
			Destroy(rewardPanel.transform.GetChild(i).gameObject);
		}

		var rewardItem = GameGUI.GUIUtils.dupe(rewardItemPrefab);
		GameGUI.GUIUtils.defaults(rewardItem, rewardPanel.transform);
		// A null reward is shown as 0 with the check flag set. The presenter passes null when the
		// segment is already filled.
		rewardItem.update(reward.HasValue ? reward.Value : 0, !reward.HasValue);
	}

	public void setProgressColor(Color color, Color additionalColor) {
		slider.fillRect.GetComponent<Image>().color = color;
		additionalProgress.color = additionalColor;
	}
}
