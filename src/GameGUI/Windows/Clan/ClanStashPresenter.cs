/*
 * Opens the clan stash window with the clan total, this player's share and the pending reward, and
 * routes its buttons. Manage opens the share editor, claim claims the stash, and log opens the
 * clan log on its stash filter. Model updates redraw the figures until the stash window closes.
 */
using Core;
using Data;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Server;
using Game.Store;
using GameGUI.Windows.Clan.Shop;

namespace GameGUI.Windows.Clan
{
    public class ClanStashPresenter
    {
        private const string LogTag = "ClanStashPresenter";
        private readonly ILog _log;
        private readonly IGUIManager _guiManager;
        private readonly IServer _server;
        private readonly IClanStashModel _clanStashModel;

        private StashDataView _stashDataView;
        private ManageStashView _manageStashView;

        public ClanStashPresenter(ILog log, IGUIManager guiManager, IServer server, IClanStashModel clanStashModel)
        {
            _log = log;
            _guiManager = guiManager;
            _server = server;
            _clanStashModel = clanStashModel;

            _stashDataView = _guiManager.loadWindow<StashDataView>();
            _stashDataView.show();

            _stashDataView.setStashData(_clanStashModel.getClanStashValue(), _clanStashModel.getMyStashReward(), _clanStashModel.getPendingReward());
            _stashDataView.onManageClick += showManageWindow;
            _stashDataView.onClaimClick += claim;
            _stashDataView.onLogClick += logShow;
            _stashDataView.onClosing += shutdown;
            _clanStashModel.onClanStashUpdate += refreshStashData;
        }

        public void shutdown(IGUIView a)
        {
            _clanStashModel.onClanStashUpdate -= refreshStashData;
        }

        private void refreshStashData()
        {
            _stashDataView.setStashData(_clanStashModel.getClanStashValue(), _clanStashModel.getMyStashReward(), _clanStashModel.getPendingReward());
        }

        private void showManageWindow()
        {
            // Each manage click makes a new editor window and subscription; applyChanges removes
            // the subscription.
            _manageStashView = _guiManager.loadWindow<ManageStashView>();
            _manageStashView.show();
            _manageStashView.setStashItemsParams(_clanStashModel.getClanStashSettings(), _clanStashModel.getClanStashValue());

            _manageStashView.onApplyClick += applyChanges;
        }

        /// <summary>
        /// Sends the new shares, then redraws using the reward computed from those same shares
        /// instead of waiting for the model's update event.
        /// </summary>
        void applyChanges(float leader, float first_assistant, float officier, float member)
        {
            _clanStashModel.editStash(leader, first_assistant, officier, member);
            _manageStashView.onApplyClick -= applyChanges;

            _manageStashView.close();
            _stashDataView.setStashData(_clanStashModel.getClanStashValue(), _clanStashModel.getMyStashReward(leader, first_assistant, officier, member), _clanStashModel.getPendingReward());
        }

        private void logShow()
        {
            ClanLogPresenter clanLog = IoCHelper.instantiate<ClanLogPresenter>();
            // The log presenter has already opened its window and started loading, so the filter
            // is set afterwards; the window re-filters once data is present.
            clanLog.setFilter(ClanLogFilter.clan_stash_log);
        }

        private void claim()
        {
            _clanStashModel.claimStash();
            // The claim button is disabled at once, without waiting for the claim to finish.
            _stashDataView.isClaimActive = false;
        }
    }
}
