/*
 * Manages two faders: a shared screen fader and an input-blocking fader, plus a clickable
 * background and an activity spinner. The spinner stays off while the bad-connection indicator is
 * active. Awake must run before blockInput or unblockInput, because it sets up both faders'
 * materials and fade callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FadePanel : MonoBehaviour {
    public FadePanelElement faderScreen;
	public FadePanelElement faderBlock;
	public GameObject		faderBackground;
	public GameObject		badConnectionIndicator;
	public GameObject		activityIndicator;


	public Action			onBackgroundFaderClick;

	private void Awake() {
		faderScreen.init();
		faderBlock.init();

		faderBackground.SetActive(false);

		faderBackground.GetComponent<Button>().onClick.AddListener(() => {
			if (onBackgroundFaderClick != null) {
				onBackgroundFaderClick();
			}
		});

		GameGUI.GUIUtils.fixDiagramOverlap(badConnectionIndicator.transform);
		GameGUI.GUIUtils.fixDiagramOverlap(activityIndicator.transform);
	}

	/// <summary>
	/// A non-null activityIcon overrides the silent flag for the spinner. A silent block leaves the
	/// blocker fully transparent but active, so it still catches input.
	/// </summary>
	public void blockInput(bool silent = false, bool? activityIcon = null) {
		if (activityIcon != null) {
			activityIndicator.SetActive((bool)activityIcon && !badConnectionIndicator.activeSelf);
		}
		else {
			activityIndicator.SetActive(!silent && !badConnectionIndicator.activeSelf);
		}

		faderBlock.transform.SetAsLastSibling();

		if (silent) {
			faderBlock.setFade(0, true);
			faderBlock.gameObject.SetActive(true);
		}
		else {
			faderBlock.setFade(0.5f, false);
			activityIndicator.transform.SetAsLastSibling();
		}
	}

	public void unblockInput() {
		faderBlock.setFade(0, false);
		activityIndicator.SetActive(false);
	}
}
