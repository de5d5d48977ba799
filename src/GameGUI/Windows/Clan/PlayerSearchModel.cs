/*
 * Sends player search requests to the server and hands the matching users to listeners once the
 * "user_search" reply arrives. The reply dictionary itself is not read. Results are built from the
 * shared player state's users.search id list and its users_info map at the moment the handler
 * runs. PlayersSearchModelReg binds IPlayersSearchModel to this class in the IoC container.
 */
using Data.GameObjects;
using System;
using System.Collections.Generic;
using Core;
using Server;
using Game;
using Data.Server.Clan;

namespace GameGUI.Windows.Clan
{
    public class PlayersSearchModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IPlayersSearchModel, PlayersSearchModel>();
        }
    }

    public class PlayersSearchModel : ServerModel, IPlayersSearchModel
    {
        private IPlayerState _playerState;

        public PlayersSearchModel(IPlayerState playerState, ILog log, IServer server, bool ignoreMergeCommand = false)
            : base(log, server, true)
        {
            _playerState = playerState;
        }

        public event Action<List<GOUserInfoWrapper>> onSearchComplete;

        /// <summary>
        /// Only sends the request; results come back through searchUpdate and onSearchComplete.
        /// </summary>
        public void search(int rating, int power, int page, string name, int notMember)
        {
            server.sendMessage(new SMCPlayersSearch(rating, power, page, name, notMember));
        }
        
        [ServerMessageHandler("user_search")]
        public void searchUpdate(Dictionary<string, object> serverEvent)
        {
            // With no subscriber, the reply is dropped and no list is built.
            if (onSearchComplete != null)
            {
                var searchResult = new List<GOUserInfoWrapper>();

                if (_playerState != null && _playerState.state != null && _playerState.state.users != null &&
                    _playerState.state.users.search != null && _playerState.state.users_info != null)
                {
                    var resultIds = _playerState.state.users.search;
                    var users = _playerState.state.users_info;

                    // Results keep the order of the search id list, and ids absent from users_info
                    // are skipped. The list can therefore be shorter than the ids. It is empty,
                    // not null, when any part of the state chain is null.
                    for (int i = 0; i < resultIds.Count; i++)
                    {
                        string id = resultIds[i];

                        if (users.ContainsKey(id))
                        {
                            searchResult.Add(new GOUserInfoWrapper { id = id, data = users[id] });
                        }
                    }
                }

                onSearchComplete.Invoke(searchResult);
            }
        }
    }
}
