/*
 * Serves the clan stash to the clan UI. It relays "clan.stash" state changes as onClanStashUpdate
 * and sends claim and salary-setting messages to the server. It also works out the local player's
 * share: each rank's share starts from its default limit and is replaced by the stash's saved
 * salary entry, and that rank's share of the stash value is split among the rank's members unless
 * a pending salary overrides it.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Game;
using Data.Server;
using Data.Server.Clan;
using Game.Auxiliary;

namespace GameGUI.Windows.Clan
{
    public class ClanStashModel : ServerModel, IClanStashModel
    {
        ILog _log;
        IPlayerState _playerState;
        Core.IEventDispatcher _eventDispatcher;
        private readonly Platform.IPlatformStuff _platform;

        public ClanStashModel(ILog log, Server.IServer server, IPlayerState playerState, Core.IEventDispatcher eventDispatcher, Data.ILocalization localization, Platform.IPlatformStuff platform) : base(log, server, false)
        {
            _log = log;
            _playerState = playerState;
            _eventDispatcher = eventDispatcher;
            _platform = platform;
        }

        public event Action onClanStashUpdate;

        [UserStateHandler("clan.stash")]
        public void clanStashUpdate(Dictionary<string, object> serverEvent)
        {
            if (onClanStashUpdate != null) {
                onClanStashUpdate();
            }
        }

        public void claimStash()
        {
            server.sendMessage(new SMClaimStash());
        }

        public void editStash(float leader, float first_assistant, float officier, float member)
        {
            server.sendMessage(new SMEditStashSetting(leader, first_assistant, officier, member));
        }

        /// <summary>
        /// Enum.Parse throws for any key that does not name a ClanMemberRank. A saved salary
        /// overwrites that rank's default through the indexer.
        /// </summary>
        public Dictionary<ClanMemberRank, float> getClanStashSettings()
        {
            var settings = new Dictionary<ClanMemberRank, float>();

            foreach (var _limit in ClanGOHelper.playerClanData.stash.limits)
            {
                var _rolename = (ClanMemberRank)Enum.Parse(typeof(ClanMemberRank), _limit.Key);
                settings.Add(_rolename, _limit.Value.@default);
            }

            var _stash = _playerState.state.clan.stash;
            if (_stash != null && _stash.settings != null && _stash.settings.salary != null)
            {
                foreach (var _salary in _stash.settings.salary)
                {
                    var _rolename = (ClanMemberRank)Enum.Parse(typeof(ClanMemberRank), _salary.Key);
                    settings[_rolename] = _salary.Value;
                }
            }

            return settings;
        }

        /// <summary>
        /// Reports 0 when the state has no stash.
        /// </summary>
        public int getClanStashValue()
        {
            Stash _stash = _playerState.state.clan.stash;
            if (_stash != null)
            {
                return _stash.value;
            }
            return 0;
        }

        /// <summary>
        /// The cast truncates the product before the integer division. For example, a share of 0.2
        /// on a value of 1005 gives 201, which is 50 across 4 members. A rank count of zero throws
        /// DivideByZeroException. A pending salary replaces the computed figure with its
        /// clan_points.
        /// </summary>
        public int getMyStashReward()
        {
            ClanMemberRank _role = ClanGOHelper.getUserClanRole(_playerState.state.clan.id);
            int _count = ClanGOHelper.playerClanCount[_role];

            Dictionary<ClanMemberRank, float> _settings = getClanStashSettings();
            int _value = getClanStashValue();
            int _reward = (int)(_settings[_role] * _value) / _count;

            RecompenseHelper _helper = getPendingReward();
            if (_helper != null)
            {
                _reward = _helper.clan_points;
            }

            return _reward;
        }

        /// <summary>
        /// Previews the share under proposed percentages, using the same formula with no
        /// pending-salary override; a rank outside the four cases leaves the share at 0.
        /// </summary>
        public int getMyStashReward(float leader, float first_assistant, float officier, float member)
        {
            ClanMemberRank _role = ClanGOHelper.getUserClanRole(_playerState.state.clan.id);
            int _count = ClanGOHelper.playerClanCount[_role];

            int _value = getClanStashValue();

            float _proc = 0;
            switch (_role)
            {
                case ClanMemberRank.clan_leader:
                    _proc = leader;
                    break;

                case ClanMemberRank.clan_first_assistant:
                    _proc = first_assistant;
                    break;

                case ClanMemberRank.clan_officer:
                    _proc = officier;
                    break;

                case ClanMemberRank.clan_member:
                    _proc = member;
                    break;
            }
            int _reward = (int)(_proc * _value) / _count;

            return _reward;
        }

        /// <summary>
        /// Returns the stash salary only when it exists and its isListEmpty is false; otherwise it
        /// returns null.
        /// </summary>
        public RecompenseHelper getPendingReward()
        {
            Stash _stash = _playerState.state.clan.stash;
            if (_stash != null && _stash.salary != null && !_playerState.state.clan.stash.salary.isListEmpty)
            {
                return _stash.salary;
            }
            return null;
        }
    }
}
