/*
 * Row widget for one tournament player. update stores the data and fills the place, score,
 * profile, reward, place-change marker and attack button. changeVisibleInfo then switches between
 * the score and reward columns for the active tab, using the stored data to decide the attack
 * button.
 */
using System;
using Game.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Tournament
{
    /// <summary>
    /// A row of the tournament's players: place, score, the reward of the place and an attack button.
    /// </summary>
    public class TournamentUser : MonoBehaviour
    {
        [SerializeField] private Text _place;
        [SerializeField] private Text _score;
        [SerializeField] private ProfileView _profile;
        [SerializeField] private RewardPanel _reward;
        [SerializeField] private GameObject _placeChange;
        [SerializeField] private Button _attackButton;

        public Action onAttackButton;

        private UserWrapper _data;

        void Awake()
        {
            _attackButton.onClick.AddListener(() =>
            {
                if (onAttackButton != null) onAttackButton();
            });
        }

        public void update(UserWrapper data)
        {
            _data = data;
            _place.text = data.place.ToString();
            // A player with no user record shows a score of 0, and a missing reward is shown as an
            // empty RecompenseHelper.
            _score.text = data.user == null ? "0" : data.user.score.ToString();
            _profile.update(data.userId);
            _reward.setRewards(data.reward ?? new RecompenseHelper());
            // The marker appears only for a known, non-zero change.
            _placeChange.SetActive(data.placeChange.HasValue && data.placeChange.Value != 0);
            _attackButton.gameObject.SetActive(data.isAttackable);
        }

        /// <summary>
        /// The players tab shows scores, the rewards tab what each place wins.
        /// </summary>
        public void changeVisibleInfo(TournamentInfoWindow.Tab tab)
        {
            _score.gameObject.SetActive(tab == TournamentInfoWindow.Tab.Players);
            _reward.gameObject.SetActive(tab == TournamentInfoWindow.Tab.Rewards);
            // Before update has stored any data, the attack button stays hidden. When called after
            // update, this overrides the button state that update set.
            _attackButton.gameObject.SetActive(tab == TournamentInfoWindow.Tab.Players && _data != null && _data.isAttackable);
        }
    }
}
