/*
 * Shows a progress bar with a base value and an animated extra segment on top of it, either for
 * boss points or for building time. load inserts the panel once after a given sibling. Each setter
 * first collapses the extra segment and sets the slider from the base value. It then writes a
 * localized or time-formatted label and configures the SizeDelta animator behaviour to grow the
 * segment by the added amount. Finally it colours the fill, the panel image and the segment by
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;
using Data;

namespace GameGUI
{
	public class ProgressPanelSimple : MonoBehaviour
	{
		[SerializeField] Text _progressText;
		[SerializeField] Image _fill;
		
		[SerializeField] Slider _buildingProgress;
		[SerializeField] Text _progressAdditionalText;
		[SerializeField] RectTransform _additionalProgress;
		[SerializeField] RectTransform _fillProgress;
		
		public static void load(Transform appendAfter, ref ProgressPanelSimple instance)
		{
			if (instance != null)
			{
				return;
			}

			var _guiLoader = TheGame.ioc.getClass<IGUILoader>();
			instance = _guiLoader.loadPanel<ProgressPanelSimple>(appendAfter.parent);
			instance.transform.SetSiblingIndex(appendAfter.GetSiblingIndex() + 1);
			instance.gameObject.SetActive(true);
		}

		public void setBossProgress(int initialValue, int currentValue, int maxValue)
		{
			// A zero fill width means no layout pass has run yet. Forcing a canvas update gives
			// the real width that the segment size below depends on.
			if(_fillProgress.rect.width == 0)
			{
				Canvas.ForceUpdateCanvases();
			}
			
			// Collapsing the segment first keeps a previous call's width from showing before the
			// new animation starts.
			_additionalProgress.sizeDelta = new Vector2(0, _additionalProgress.sizeDelta.y);
			
			// The claim text and the action colour apply once the base and added points together
			// reach the maximum.
			bool invadersEnough = (currentValue + initialValue) >= maxValue;

			_buildingProgress.maxValue = maxValue;
			_buildingProgress.value = initialValue;

			int invaderCount = currentValue;
			
			var localization = TheGame.ioc.getClass<ILocalization>();
			if(invadersEnough)
			{
				_progressText.text = localization.localizedOrKey("dialog/pvp_building/progress_claim");
				_progressAdditionalText.text = string.Empty;
			}
			else
			{
				
				// With 3 added points this gives "+3 " followed by the localized points word. With
				// 0 points both the sign and the number are empty, leaving a space and the word.
				string addtionalText = string.Format("{0}{1} {2}"
					, invaderCount > 0 ? "+" : string.Empty
					, invaderCount > 0 ? invaderCount.ToString() : string.Empty
					, localization.localizedOrKey("dialog/event/count/points")
				);
				// The localized count format receives initialValue and maxValue as its two
				// arguments, and the added-points text is appended directly after it.
				_progressText.text = string.Format(
					"{0}{1}"
					, string.Format(localization.localizedOrKey("dialog/event/count"), initialValue, maxValue)
					, addtionalText);
				_progressAdditionalText.text = string.Empty;
			}
			
			if (invaderCount > 0)
			{
				var additionalSize = _additionalProgress.GetComponent<Animator>().GetBehaviour<Animations.SizeDelta>();

				// The added width is capped at the room left on the bar. With initial 60, current
				// 70, max 100 and fill width 400, this gives min(70, 40) / 100 * 400 = 160.
				float width = Mathf.Min(invaderCount, maxValue - initialValue) / (float) maxValue * _fillProgress.rect.width;
				
				additionalSize.target = _additionalProgress;
				// The duration scales with the share of the full bar the segment covers, which is
				// 160 / 400 = 0.4 in the example above.
				additionalSize.duration = GUIConstant.animationDuration(width / _fillProgress.rect.width);

				additionalSize.start = new Vector2(0, _additionalProgress.sizeDelta.y);
				additionalSize.end = new Vector2(width, _additionalProgress.sizeDelta.y);
			}
			
			var color = invadersEnough ? GUIConstant.ColorAction : GUIConstant.ColorInfo;
			var fillColor = base.GetComponent<Image>();
			_fill.color = color;
			fillColor.color = color;
			_additionalProgress.GetComponent<Image>().color = color;
		}
		
		public void setBuildingProgressReceived(int overallTime, int oldTime, int additionalTime)
		{
			if(_fillProgress.rect.width == 0)
			{
				Canvas.ForceUpdateCanvases();
			}
			
			_additionalProgress.sizeDelta = new Vector2(0, _additionalProgress.sizeDelta.y);
			
			// Completion counts the pending added time, so the claim text shows before the slider
			// itself reaches the end.
			bool completed = oldTime + additionalTime >= overallTime;

			_buildingProgress.maxValue = overallTime;
			_buildingProgress.value = oldTime;
			
			if(completed)
			{
				_progressText.text = TheGame.ioc.getClass<ILocalization>().localizedOrKey("dialog/pvp_building/progress_claim");
				_progressAdditionalText.text = string.Empty;
			}
			else
			{
				// The label shows the time still remaining without the added time, and the added
				// time appears separately with a leading minus.
				_progressText.text = TimeFormatter.formatTimeLong(overallTime - oldTime);
				_progressAdditionalText.text = additionalTime > 0 ? string.Format("-{0}", TimeFormatter.formatTimeMedium(additionalTime)) : string.Empty;
			}

			if (additionalTime > 0)
			{
				var additionalSize = _additionalProgress.GetComponent<Animator>().GetBehaviour<Animations.SizeDelta>();

				// This is the same cap as for boss points. With overall 600, old 500 and added
				// 300, only 100 / 600 of the fill width is used.
				float width = Mathf.Min(additionalTime, overallTime - oldTime) / (float) overallTime * _fillProgress.rect.width;
				
				additionalSize.target = _additionalProgress;
				additionalSize.duration = GUIConstant.animationDuration(width / _fillProgress.rect.width);

				additionalSize.start = new Vector2(0, _additionalProgress.sizeDelta.y);
				additionalSize.end = new Vector2(width, _additionalProgress.sizeDelta.y);
			}
			
			// Completed uses the action colour, pending added time the info colour, and nothing
			// added the warning colour.
			var color = completed ? GUIConstant.ColorAction : additionalTime > 0 ? GUIConstant.ColorInfo : GUIConstant.ColorWarning;
			var fillColor = base.GetComponent<Image>();
			_fill.color = color;
			fillColor.color = color;
			_additionalProgress.GetComponent<Image>().color = color;
		}
	}
}
