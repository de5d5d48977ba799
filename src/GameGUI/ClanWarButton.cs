/*
 * Clan war button that switches between attack and defence icons and dims itself when disabled.
 * When enabled, a click raises onAttack. When disabled, a click shows the timer tooltip, which is
 * prefixed with the enemy clan name fetched at display time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class ClanWarButton : MonoBehaviour
    {
        private const float ProgressMin = 0.07f;
        private const float ProgressMax = 0.925f;
        private const float DisableAlpha = 0.5f;
        public Button clanWarButton;
        public Image iconImage;
        public TimerRound timer;
        public Sprite attackSprite;
        public Sprite defenceSprite;
        public Button iconButton;
        public CanvasGroup imageCanvasGroup;


        public event Action onAttack;
        private Func<string> _getEnemyClanName;

        /// <summary>
        /// Every call replaces the click listener, so only the latest enabled state decides what a
        /// click does.
        /// </summary>
        public void updateState(bool isEnable, int timeLeft, int timeOverall, bool isAttack, Func<string> getEnemyClanName)
        {
            _getEnemyClanName = getEnemyClanName;
            imageCanvasGroup.alpha = isEnable ? 1 : DisableAlpha;
            iconImage.sprite = isAttack ? attackSprite : defenceSprite;
            clanWarButton.onClick.RemoveAllListeners();
            if (isEnable)
            {
                //notify that attacks present
                clanWarButton.onClick.AddListener(() =>
                {
                    if (onAttack != null)
                        onAttack();
                });
            }
            else
            {
                clanWarButton.onClick.AddListener(() =>
                {
                    // The tooltip appears only while the timer object is active.
                    if (timer.gameObject.activeSelf)
                        timer.showTooltip();
                });
            }
            //progress bar
            timer.showRemaining(timeLeft, timeOverall);
            // Removing before adding keeps exactly one subscription, however many times
            // updateState runs.
            timer.onPreShowTooltip -= preTooltipShown;
            timer.onPreShowTooltip += preTooltipShown;
            // The icon button only receives raycasts while disabled, so the main button handles
            // clicks in the enabled state.
            iconButton.enabled = !isEnable;
            iconButton.GetComponent<Image>().raycastTarget = !isEnable;
        }

        private void preTooltipShown()
        {
            // The getter stored by the latest updateState is called lazily, so the name reflects
            // the state at the moment the tooltip opens.
            timer.preTimerInjection = _getEnemyClanName();
        }
    }
}
