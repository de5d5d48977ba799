/*
 * Shows the end screen for one finished clan war. init finds the war in the player state, works
 * out whether the player's clan attacked, and picks friend and foe clan info. It then opens
 * ClanWarEndWindow and fills it with the result, the stolen stash and rating as a reward, and the
 * player counts. A stats button opens ClanWarStatPresenter with the same data, and closing the
 * window during a ship battle screen goes back to the previous screen.
 */
using Data;
using Data.GameObjects.Clan;
using GameGUI.Windows.Clan;

namespace GameGUI.Windows
{
    public class ClanWarEndPresenter
    {
        private readonly Core.IEventDispatcher _eventDispatcher;
        private readonly ILocalization _localization;
        private readonly IGUIManager _guiManager;
        private readonly IClanModel _clanModel;
        private readonly Game.Clan.ClanWar.IClanWarModel _clanWarModel;
        private readonly Game.IPlayerState _playerState;

        private ClanWarEndWindow _view;

        public ClanWarEndPresenter(IGUIManager guiManager, Game.Clan.ClanWar.IClanWarModel clanWarModel, Game.IPlayerState playerState)
        {
            _guiManager = guiManager;
            _clanWarModel = clanWarModel;
            _playerState = playerState;
        }

        public void init(string warId)
        {
            // An unknown war id returns quietly without opening any window.
            if (!_playerState.state.clan.wars.ContainsKey(warId)) 
                return;

            var clanWar = _playerState.state.clan.wars[warId];
            var isPlayerAttacker = clanWar.attacker == _playerState.state.clan.id;
            // Example: if the player's clan is the defender, friend is the defender's info and foe
            // is the attacker's.
            var friendClan = _playerState.state.clans_info[isPlayerAttacker ? clanWar.attacker : clanWar.defender];
            var foeClan = _playerState.state.clans_info[isPlayerAttacker ? clanWar.defender : clanWar.attacker];
            _view = _guiManager.loadWindow<ClanWarEndWindow>();
            _view.onClosed += onClosing;
            _view.onShowStat += () =>
            {
                // A new stats presenter is created on each click.
                var battleStatus = Core.IoCUtility.instantiateWithDependencies<ClanWarStatPresenter>(TheGame.ioc);
                battleStatus.init(
                    isPlayerAttacker,
                    friendClan, 
                    foeClan, 
                    -1, 
                    _clanWarModel.friendPlayersCount, 
                    _clanWarModel.foePlayersCount);
            };
            _view.show();
            // Called after show(); the window starts its animation coroutine inside setData.
            _view.setData(
                isPlayerAttacker, 
                friendClan, 
                foeClan, 
                clanWar.data.result.winner == _playerState.state.clan.id,
                new Game.Auxiliary.RecompenseHelper {clan_points = clanWar.data.result.stash_steal, clan_rating = clanWar.data.result.rating_steal},
                _clanWarModel.friendPlayersCount,
                _clanWarModel.foePlayersCount);
        }

        private void onClosing(IGUIView a)
        {
            if (_guiManager.currentScreen is ShipBattle)
            {
                _guiManager.openPreviousScreen();
            }
        }
    }
}
