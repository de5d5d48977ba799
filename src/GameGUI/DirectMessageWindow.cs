/*
 * Shows a message box that can carry a reward and shows either an OK button or a claim button,
 * never both. Clicks on these buttons are raised as the onContinueClick and onClaimClick events.
 * show builds message-box parameters, hands them to the base show, then chooses which button is
 * visible. When the reward is not empty, it merges up to two of the reward's currency types into
 * the single currency widget and turns that widget on. animateRecompence plays the reward effect
 * from the claim button's position and then disposes the handle it was given.
 */
using System;
using System.Collections.Generic;
using Game.Auxiliary;
using GameGUI.Animations;
using Server.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI {

    public class DirectMessageWindow : MessageBoxWindow, IDirectMessageWindow {

        private const int MaxCurrencyCount = 2;

        [SerializeField]
        private Currency currency;

        [SerializeField]
        private Button claimButton;

        public event Action onContinueClick;
        public event Action onClaimClick;
        
        /// <summary>
        /// Puts the canvas in the message-box sorting layer, then clears listeners that were added
        /// in code on both buttons before adding this window's own handlers, so the OK button runs
        /// okHandle.
        /// </summary>
        protected override void Awake() {
            GUIUtils.sort(GetComponent<Canvas>(), GUIConstant.Sorting.MessageBoxWindow);
            claimButton.onClick.RemoveAllListeners();
            claimButton.onClick.AddListener(onClaimButtonClick);

            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(okHandle);
        }

        public void show(string title, string msg, RecompenseHelper reward, bool isClaimButtonActive) {
            var parameters = new Params {
                titleType = TitleType.message,
                titleLocale = title,
                descriptionLocale = msg,
                closeOnOk = true,
                onOK = isClaimButtonActive ? null : onOkButtonClick,
                buttonType = ButtonsType.Ok,
                recompense = reward
            };
            
            base.show(parameters);
            // Runs after base.show, so the claim-or-OK choice is the last of these calls to set
            // button visibility.
            changeButtonState(isClaimButtonActive);
            // The currency widget is turned on only for a non-empty reward; for an empty reward it
            // is left as it was.
            if (!RecompenseHelperInfo.getInfo(reward).isEmpty) {
                updateCurrencies(currency, reward);
                currency.gameObject.SetActive(true);
            }
        }

        public void animateRecompence(RecompenseHandle recompense) {
            RewardBlender.load().showUI(claimButton.transform.position, recompense.recompense);
            // The handle is disposed right after its recompense is passed to the effect, so
            // callers must not use it after this call.
            recompense.Dispose();
        }

        public void changeButtonState(bool isClaimButtonActive) {
            claimButton.gameObject.SetActive(isClaimButtonActive);
            okButton.gameObject.SetActive(!isClaimButtonActive);
        }

        private void onOkButtonClick() {
            if (onContinueClick != null) {
                onContinueClick();
            }
        }
        
        private void onClaimButtonClick() {
            if (onClaimClick != null) {
                onClaimClick();
            }
        }

        /// <summary>
        /// Checks gold, premium, tech_points and vip_points in that order and stops once
        /// MaxCurrencyCount types with a non-zero amount have been added. For example, a reward
        /// with premium, tech_points and vip_points shows premium and tech_points, and vip_points
        /// is skipped.
        /// </summary>
        private void updateCurrencies(Currency currency, RecompenseHelper recompense) {
            var addedCount = 0;
            var types = new List<Currency.Type>() {Currency.Type.gold, Currency.Type.premium, Currency.Type.tech_points, Currency.Type.vip_points};
            for (int i = 0; i < types.Count && addedCount < MaxCurrencyCount; i++) {
                updateCurrency(currency, recompense, types[i], ref addedCount);
            }
        }

        /// <summary>
        /// A type that maps to Recompense.none, or whose amount in the reward is zero, is skipped
        /// and does not count toward the limit.
        /// </summary>
        private void updateCurrency(Currency currency, RecompenseHelper recompense, Currency.Type type, ref int currenciesCount) {
            Recompense currencyRecompense = type.getRecompenceType();
            if (currencyRecompense != Recompense.none) {
                int value = recompense.byType(currencyRecompense);
                if (value != 0) {
					Currency.Type currencyType = currency.type;
					try {
						// Combines the type with the widget's current type as flags, so bits that
						// are already set stay set. If this throws, the widget and the count are
						// both left unchanged.
						currencyType |= type;
					} catch {
						return;
					}
					currency.type = currencyType;
					currenciesCount++;
                }
            }
        }
    }
}
