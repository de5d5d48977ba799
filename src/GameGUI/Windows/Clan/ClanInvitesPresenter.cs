/*
 * Drives the clan invites window from the moment it is constructed. It subscribes to clan model
 * events, opens the window, wires accept and deny, and requests the invites. When the model
 * reports clan info and a load is pending, it builds GOClanMeta rows for clans found both in the
 * received clan info and in the player's invites, then hands them to the window. A player clan
 * update either reloads the invites or, once the player is in a clan, closes the window and opens
 * the clan screen. Closing the window drops the model subscriptions and clears the pending flag.
 */
using System.Collections.Generic;
using Core;
using Game;
using UnityEngine;
using Server;
using Data.Server.Clan;
using Data.GameObjects.Clan;
using Data.GameObjects;
using GameGUI;
using GameGUI.Windows.Clan;

namespace GameGUI.Windows.Clan
{
    public class ClanInvitesPresenter
    {
        private const string LogTag = "InvitesPresenter";
        private readonly ILog _log;
        private readonly IClanModel _clanModel;
        private readonly IGUIManager _guiManager;
        private readonly IServer _server;
        private ClanInvitesWindow _clanInvitesWindow;
        private List<GOClanMeta> _currentClanInvites;
        private bool _startLoad;
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();

        public ClanInvitesPresenter(ILog _log, IClanModel _clanModel, IGUIManager _guiManager, IServer _server)
        {
            this._log = _log;
            this._clanModel = _clanModel;
            this._guiManager = _guiManager;
            this._server = _server;
            // The constructor opens the window at once, so creating the presenter is what shows
            // the invites.
            this.showInvites();
        }

        private void shutdown(IGUIView a)
        {
            this._clanModel.onPlayerClanUpdate -= this.refreshData;
            this._clanModel.onInviteUpdate -= this.loadInvites;
            this._clanModel.onClanInfoReceived -= this.clanInvitesReceived;
            this._startLoad = false;
        }

        private void showInvites()
        {
            this._clanModel.onPlayerClanUpdate += this.refreshData;
            this._clanModel.onInviteUpdate += this.loadInvites;
            this._clanModel.onClanInfoReceived += this.clanInvitesReceived;
            this._clanInvitesWindow = this._guiManager.loadWindow<ClanInvitesWindow>();
            // Unsubscribing is tied to the window's closing event, so model events stop reaching a
            // closed window.
            this._clanInvitesWindow.onClosing += this.shutdown;
            // Accept goes straight to the model; only deny also updates the local list.
            this._clanInvitesWindow.onAcceptMember += this._clanModel.applyInvite;
            this._clanInvitesWindow.onDenyMember += this.rejectInvite;
            this._clanInvitesWindow.show();
            this.loadInvites();
        }

        private void refreshData(GOClan clan)
        {
            if (ClanGOHelper.isPlayerInClan)
            {
                this._clanModel.onPlayerClanUpdate -= this.refreshData;
                this._clanModel.onInviteUpdate -= this.loadInvites;
                this._clanModel.onClanInfoReceived -= this.clanInvitesReceived;
                // Unsubscribed here before switching to the clan screen, so this presenter stops
                // reacting to model events.
                this._clanInvitesWindow.close();

                ClanPresenter clanPresenter = IoCHelper.instantiate<ClanPresenter>();
                clanPresenter.showClan();
            }
            else
            {
                this.loadInvites();
            }
        }

        private void loadInvites()
        {
            this._clanInvitesWindow.loadingActive = true;
            // The flag makes clanInvitesReceived ignore clan info until a load is requested;
            // nothing resets it except shutdown, so later info events also rebuild the list.
            this._startLoad = true;
            this._clanModel.getMyInvites();
        }

        private void rejectInvite(string id)
        {
            this._clanModel.rejectInvite(id);
            // Removes the entry locally without waiting for the server, comparing the int id as a
            // string because that is how the window passes it.
            this._currentClanInvites.RemoveAll((GOClanMeta x) => x.id.ToString() == id);
            this.loadClanInvites(this._currentClanInvites);
        }

        private void clanInvitesReceived()
        {
            if (this._startLoad)
            {
                this._clanInvitesWindow.loadingActive = false;
                var result = new List<GOClanMeta>();
                foreach (KeyValuePair<string, GOClanInfo> item in _playerState.instance.state.clans_info)
                {

                    int id = - 1;
                    int.TryParse(item.Key, out id);
                    // Only clans whose key is also in the player's invites become rows. For
                    // example, keys "12" and "40" with only "40" invited give one row with id 40.
                    if (id >= 0 &&
                       _playerState.instance.state.clan.invites.ContainsKey(item.Key))
                    {
                        GOClanMeta newItem = new GOClanMeta
                        {
                            id = id,
                            avatar = item.Value.avatar,
                            name = item.Value.name,
                            region = item.Value.region,
                            user_count = item.Value.size,
                            score = item.Value.score,
                            isPlayerClan = false,
                            clanInfo_on_war = item.Value.on_war
                        };
                        result.Add(newItem);
                    }

                }
                this.loadClanInvites(result);
            }
        }

        private void loadClanInvites(List<GOClanMeta> clanInvites)
        {
            // Kept so that rejectInvite can remove an entry and redraw without a new request.
            this._currentClanInvites = clanInvites;

            this._clanInvitesWindow.setInvitesDataSource(clanInvites);
            
        }

    }
}
