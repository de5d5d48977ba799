/*
 * Extends the boss view with a show button that raises onShowClick when pressed. The button is
 * visible only while the fight or activate button is visible.
 */
using System;
using GameGUI.Windows;
using UnityEngine;
using UnityEngine.UI;

public class BossViewItem : BossView {
	public Button showButton;
	public event Action onShowClick;

	protected override void Awake() {
		base.Awake();
		showButton.onClick.AddListener(() => {
			if(onShowClick != null) onShowClick();
		});
	}

	public override void updateButtons(bool fightButton, bool activateButton, bool claimButton, bool continueButton) {
		base.updateButtons(fightButton, activateButton, claimButton, continueButton);
		showButton.gameObject.SetActive(fightButton || activateButton);
	}
}
