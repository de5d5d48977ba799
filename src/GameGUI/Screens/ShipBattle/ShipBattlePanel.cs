/*
 * Fills a clan war panel from two clan infos, marks exactly one side as the attacker and runs a
 * countdown on the timer label; updatePlayersCount sets plain player counts for each side.
 */
using Data.GameObjects.Clan;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// Clan war panel: both clans, which one attacks, the time left and the players on each side.
    /// </summary>
    public class ShipBattlePanel : GUIView
    {
        [SerializeField] private ClanInfoView _friendClan;
        [SerializeField] private ClanInfoView _foeClan;
        [SerializeField] private GameObject _friendAttacker;
        [SerializeField] private GameObject _foeAttacker;
        [SerializeField] private Text _timer;
        [SerializeField] private Text _friendCount;
        [SerializeField] private Text _foeCount;

        private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();

        /// <summary>
        /// A negative timeLeft hides the timer.
        /// </summary>
        public void updateData(bool isPlayerAttacker, GOClanInfo friendClan, GOClanInfo foeClan, int timeLeft)
        {
            _friendClan.update(friendClan.real_id, friendClan.name, friendClan.avatar);
            _foeClan.update(foeClan.real_id, foeClan.name, foeClan.avatar);
            _friendAttacker.SetActive(isPlayerAttacker);
            _foeAttacker.SetActive(!isPlayerAttacker);
            // The old countdown on this label is removed first, so each update starts from a
            // single countdown.
            _guiTimer.instance.tryRemoveTimer(_timer);
            // Zero still shows the timer; only a negative value hides it.
            _timer.gameObject.SetActive(timeLeft >= 0);
            if (timeLeft >= 0)
                _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(_timer, timeLeft));
        }

        public void updatePlayersCount(int friendCount, int foeCount)
        {
            _friendCount.text = friendCount.ToString();
            _foeCount.text = foeCount.ToString();
        }
    }
}
