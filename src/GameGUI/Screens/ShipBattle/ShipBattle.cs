using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameGUI
{
    /// <summary>
    /// Screen of the clan war sea battle; the ship region presenter of its scene runs it.
    /// </summary>
    public class ShipBattle : GUIScreen, IPointerClickHandler
    {
        [SerializeField] private Animator _stateAnimator;

        /// <summary>
        /// A tap anywhere on the battle screen.
        /// </summary>
        public event Action onClick;

        /// <summary>
        /// Plays the player's clan war state (a ClanWarPlayerState name) on the screen's state animator.
        /// </summary>
        public void changeCurrentState(string state)
        {
            if (_stateAnimator != null)
                _stateAnimator.Play(state);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
                onClick();
        }
    }
}
