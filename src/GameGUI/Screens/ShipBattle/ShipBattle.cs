using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// Screen of the clan war sea battle; the ship region presenter of its scene runs it.
    /// Its action button reports clicks; the player's war state is shown through the state animator.
    /// </summary>
    public class ShipBattle : GUIScreen
    {
        [SerializeField] private Button _actionButton;
        [SerializeField] private Animator _stateAnimator;

        public event Action onClick;

        protected override void Awake()
        {
            base.Awake();
            if (_actionButton != null)
                _actionButton.onClick.AddListener(() => { if (onClick != null) onClick(); });
        }

        /// <summary>state is a ClanWarPlayerState name, sent to the state animator as a trigger.</summary>
        public void changeCurrentState(string state)
        {
            if (_stateAnimator != null)
                _stateAnimator.SetTrigger(state);
        }
    }
}
