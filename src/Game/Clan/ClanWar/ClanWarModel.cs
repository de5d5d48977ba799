/*
 * Tracks the player's clan war in the player state's "clan.wars" map and turns its changes into
 * events for the UI. clanWarChanges runs from the "clan.wars" state handler or the
 * "clan_war_get_state" dispatcher event. It picks the war that _warId points to, tracks that war's
 * data path while a battle is on, and broadcasts "clan_war_state_change" with the war's timing and
 * side. battleChangedBefore copies both sides' user entries, and battleChangedAfter compares the
 * new attacker entries against that copy to raise match, in-battle, battle-end and cancel events.
 * getClanData loads any missing clan info before it raises onClanDataReceived.
 */
using System;
using System.Collections.Generic;
using Game.Auxiliary;
using Server;
using Data.GameObjects.Clan;
using Common;
using System.Globalization;
using Data;
using Core;
using GameGUI.Windows.Clan;

namespace Game.Clan.ClanWar
{
    public class ClanWarModel : ServerModel, IClanWarModel
    {
        public const string LogTag = "ClanWarModel";

        public event Action<string, string, string, bool> onPlayersMatches;
        public event Action<string, string, bool> onBattleEnd;
        public event Action<string, string, bool> onBattleCancel;
        public event Action onPlayerInBattle;
        public event Action<int, int> onPlayersChange;
        public event Action onClanDataReceived;
        public event Action onClanWarPrepare;
        public event Action<string> onClanWarEnd;

        ILog _log;
        IPlayerState _playerState;
        GameGUI.Windows.Clan.IClanModel _clanModel;
        IHomeThreadHelper _homeThreadHelper;
        Core.IEventDispatcher _eventDispatcher;

        /// <summary>
        /// Counts the loadClanInfo requests that getClanData started and that have not yet been
        /// answered; clanDataReceived decrements it on each onClanInfoReceived callback.
        /// </summary>
        int _clanDataWaitCount;

        /// <summary>
        /// Looks _warId up in the current wars map on every read, so it returns null when no id is
        /// set, the map is null or the id is absent. Most members below dereference it without a
        /// null check and need a selected war.
        /// </summary>
        private GOClanWar _currentClanWar
        {
            get { return string.IsNullOrEmpty(_warId) || _playerState.state.clan.wars == null || !_playerState.state.clan.wars.ContainsKey(_warId) ? null : _playerState.state.clan.wars[_warId]; }
        }

        public int additionalTime
        {
            get; set;
        }

        /// <summary>
        /// Gives the seconds until ended_at, which is parsed in the fixed format with the invariant
        /// culture, less the server offset and the server's current time, all as Unix stamps. For
        /// example, end 1000, offset 0 and now 940 give 60. The value goes negative once the end
        /// has passed.
        /// </summary>
        public int timeLeft
        {
            get
            {
                DateTime _end = DateTime.ParseExact(_currentClanWar.ended_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                IServerTime _servertime = TheGame.ioc.getClass<IServerTime>();
                return (int)(Utils.dateTimeToUnixTimeStamp(_end) - _servertime.serverOffset - Utils.dateTimeToUnixTimeStamp(_servertime.now));
            }
        }

        public string attackerClan
        {
            get { return _currentClanWar.attacker; }
        }

        public string defenderClan
        {
            get { return _currentClanWar.defender; }
        }

        /// <summary>
        /// Counts the users with live == 1 on our own side; isOurClanAttack decides whether that is
        /// the attackers or the defenders set.
        /// </summary>
        public int friendPlayersCount
        {
            get { return isOurClanAttack ? (new List<GOClanWarUser>(_currentClanWar.data.attackers.users.Values)).FindAll(user => user.live == 1).Count : (new List<GOClanWarUser>(_currentClanWar.data.defenders.users.Values)).FindAll(user => user.live == 1).Count; }
        }

        public int foePlayersCount
        {
            get { return isOurClanAttack ? (new List<GOClanWarUser>(_currentClanWar.data.defenders.users.Values)).FindAll(user => user.live == 1).Count : (new List<GOClanWarUser>(_currentClanWar.data.attackers.users.Values)).FindAll(user => user.live == 1).Count; }
        }

        /// <summary>
        /// A selected war counts only while its status is not finish. clanWarChanges can select a
        /// finished war, and then this returns false.
        /// </summary>
        public bool isClanInWar
        {
            get { return _currentClanWar != null && !(_currentClanWar.status == ClanWarStatus.finish); }
        }

        /// <summary>
        /// Picks our clan's entry in clans_info by comparing the war's attacker with our clan id;
        /// getClanData loads these entries when they are absent.
        /// </summary>
        public GOClanInfo friendClanInfo
        {
            get { return _currentClanWar.attacker == _playerState.state.clan.id ? _playerState.state.clans_info[_currentClanWar.attacker] : _playerState.state.clans_info[_currentClanWar.defender]; }
        }

        public GOClanInfo foeClanInfo
        {
            get { return _currentClanWar.attacker == _playerState.state.clan.id ? _playerState.state.clans_info[_currentClanWar.defender] : _playerState.state.clans_info[_currentClanWar.attacker]; }
        }

        public bool isOurClanAttack
        {
            get { return _currentClanWar.attacker == _playerState.state.clan.id; }
        }

        /// <summary>
        /// Empty means that no war is selected; only clanWarChanges sets it.
        /// </summary>
        private string _warId = string.Empty;

        public ClanWarModel(ILog log, Server.IServer server, IPlayerState playerState, GameGUI.Windows.Clan.IClanModel clanModel, IHomeThreadHelper homeThreadHelper, Core.IEventDispatcher eventDispatcher) : base(log, server, true)
        {
            _log = log;
            _playerState = playerState;
            _clanModel = clanModel;
            _homeThreadHelper = homeThreadHelper;
            _eventDispatcher = eventDispatcher;

            // Removing the listener before adding it keeps a single registration of
            // updateCurrentWarState on the shared dispatcher.
            _eventDispatcher.removeEventListener("clan_war_get_state", updateCurrentWarState);
            _eventDispatcher.addEventListener("clan_war_get_state", updateCurrentWarState);
        }

        /// <summary>
        /// Maps each id in the matching side's vector to its alive flag. Every vector id must be a
        /// key of that side's users and appear only once, or the indexer or Add throws. A clan that
        /// is on neither side gets an empty map.
        /// </summary>
        public Dictionary<string, bool> getPlayers(string clanId)
        {
            Dictionary<string, bool> _aliveMap = new Dictionary<string, bool>();

            if (_currentClanWar.attacker == clanId)
            {
                for (int i = 0; i < _currentClanWar.data.attackers.vector.Count; i++)
                {
                    var _uid = _currentClanWar.data.attackers.vector[i];
                    _aliveMap.Add(_uid, _currentClanWar.data.attackers.users[_uid].live == 1);
                }

                return _aliveMap;
            }

            if (_currentClanWar.defender == clanId)
            {
                for (int i = 0; i < _currentClanWar.data.defenders.vector.Count; i++)
                {
                    var _uid = _currentClanWar.data.defenders.vector[i];
                    _aliveMap.Add(_uid, _currentClanWar.data.defenders.users[_uid].live == 1);
                }

                return _aliveMap;
            }

            return new Dictionary<string, bool>();
        }

        /// <summary>
        /// Merges both sides into one map keyed by user id; an id present on both sides makes Add
        /// throw.
        /// </summary>
        public Dictionary<string, GOClanWarUser> getPlayersData()
        {
            Dictionary<string, GOClanWarUser> _players = new Dictionary<string, GOClanWarUser>();

            foreach (KeyValuePair<string, GOClanWarUser> _user in _currentClanWar.data.attackers.users)
            {
                _players.Add(_user.Key, _user.Value);
            }

            foreach (KeyValuePair<string, GOClanWarUser> _user in _currentClanWar.data.defenders.users)
            {
                _players.Add(_user.Key, _user.Value);
            }

            return _players;
        }

        /// <summary>
        /// Replays the current pairings as non-new matches (last argument false). It fires for
        /// every attacker in battle, for the local player when they hold a target other than "0",
        /// and for anyone targeting the local player. The arguments are our side's id, the foe's
        /// id, then whichever of the pair has is_attacker == 1.
        /// </summary>
        public void updateBattles()
        {
            foreach (var _attacker in _currentClanWar.data.attackers.users)
            {
                if (_attacker.Value.on_battle == 1 || (((_attacker.Key == _playerState.id && _attacker.Value.target != "0") || _attacker.Value.target == _playerState.id)))
                {
                    if (onPlayersMatches != null)
                    {
                        onPlayersMatches(isOurClanAttack ? _attacker.Key : _attacker.Value.target, isOurClanAttack ? _attacker.Value.target : _attacker.Key, _attacker.Value.is_attacker == 1 ? _attacker.Key : _attacker.Value.target, false);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for each missing clan separately and counts the requests. When nothing is missing,
        /// it calls clanDataReceived at once, which drops the count to -1 and raises
        /// onClanDataReceived straight away.
        /// </summary>
        public void getClanData()
        {
            _clanDataWaitCount = 0;
            if (!_playerState.state.clans_info.ContainsKey(_currentClanWar.attacker))
            {
                _clanDataWaitCount++;
                _clanModel.loadClanInfo(new List<string>() { _currentClanWar.attacker });
            }

            if (!_playerState.state.clans_info.ContainsKey(_currentClanWar.defender))
            {
                _clanDataWaitCount++;
                _clanModel.loadClanInfo(new List<string>() { _currentClanWar.defender });
            }

            if (_clanDataWaitCount > 0)
            {
                _clanModel.onClanInfoReceived += clanDataReceived;
            }
            else
            {
                clanDataReceived();
            }
        }

        /// <summary>
        /// Raises onClanDataReceived only when the count reaches zero or below, then unsubscribes.
        /// For example, with both clans missing, the count starts at 2, the first reply leaves 1
        /// and the second reply fires the event.
        /// </summary>
        void clanDataReceived()
        {
            _clanDataWaitCount--;
            if (_clanDataWaitCount <= 0)
            {
                _clanModel.onClanInfoReceived -= clanDataReceived;
                if (onClanDataReceived != null)
                {
                    onClanDataReceived();
                }
            }
        }

        /// <summary>
        /// These are snapshots of each side's users that battleChangedBefore takes before a patch
        /// to the war data is applied.
        /// </summary>
        Dictionary<string, GOClanWarUser> _prevAttackers = new Dictionary<string, GOClanWarUser>();
        Dictionary<string, GOClanWarUser> _prevDefenders = new Dictionary<string, GOClanWarUser>();
        /// <summary>
        /// Holds the war ids whose end has already been announced, so onClanWarEnd and
        /// "clan_war_end" fire once per war for the life of this model.
        /// </summary>
        private List<string> _showedWarEnd = new List<string>();


        /// <summary>
        /// Builds new GOClanWarUser objects instead of keeping references, so the patch's changes
        /// to the live entries cannot alter the snapshot.
        /// </summary>
        void battleChangedBefore(string path, Dictionary<string, object> message)
        {
            if (_currentClanWar == null)
            {
                return;
            }

            _prevAttackers = new Dictionary<string, GOClanWarUser>();
            foreach (var _w in _currentClanWar.data.attackers.users)
            {
                _prevAttackers.Add(_w.Key, new GOClanWarUser { battles = _w.Value.battles, is_attacker = _w.Value.is_attacker, live = _w.Value.live, on_battle = _w.Value.on_battle, rank = _w.Value.rank, target = _w.Value.target, victory = _w.Value.victory });
            }

            _prevDefenders = new Dictionary<string, GOClanWarUser>();
            foreach (var _w in _currentClanWar.data.defenders.users)
            {
                _prevDefenders.Add(_w.Key, new GOClanWarUser { battles = _w.Value.battles, is_attacker = _w.Value.is_attacker, live = _w.Value.live, on_battle = _w.Value.on_battle, rank = _w.Value.rank, target = _w.Value.target, victory = _w.Value.victory });
            }
        }

        /// <summary>
        /// Compares only attacker-side entries with their snapshot; an attacker with no snapshot
        /// entry is skipped.
        /// </summary>
        void battleChangedAfter(string path, Dictionary<string, object> message)
        {
            if (_prevAttackers == null || _currentClanWar == null || _currentClanWar.data.attackers == null)
            {
                return;
            }

            foreach (KeyValuePair<string, GOClanWarUser> _w in _currentClanWar.data.attackers.users)
            {
                if (!_prevAttackers.ContainsKey(_w.Key))
                {
                    continue;
                }

                // When the local player is the attacker or the target, three cases apply. A target
                // set from "0" outside battle is a new match, a switch to on_battle 1 fires
                // onPlayerInBattle, and a cleared target with both players alive and out of battle
                // is a cancel. The continue then skips the general handling below.
                if (_w.Key == _playerState.id || _w.Value.target == _playerState.id)
                {
                    if (_w.Value.on_battle == 0 && _w.Value.target != "0" && (_prevAttackers[_w.Key].target == "0"))
                    {
                        if (onPlayersMatches != null)
                        {
                            onPlayersMatches(isOurClanAttack ? _w.Key : _w.Value.target, isOurClanAttack ? _w.Value.target : _w.Key, _w.Value.is_attacker == 1 ? _w.Key : _w.Value.target, true);
                        }
                    }
                    else if (_w.Value.on_battle == 1 && _prevAttackers[_w.Key].on_battle != 1)
                    {
                        if (onPlayerInBattle != null)
                        {
                            onPlayerInBattle();
                        }
                    }
                    else if (_prevAttackers[_w.Key].on_battle == 0 && _w.Value.on_battle == 0 && (_prevAttackers[_w.Key].target != "0") && (_w.Value.target == "0") && (_w.Value.live == 1) && (_currentClanWar.data.defenders.users[_prevAttackers[_w.Key].target].live == 1))
                    {
                        if (onBattleCancel != null)
                        {
                            // Lists the player who had is_attacker == 1 in the snapshot first and
                            // the other player second.
                            onBattleCancel(_prevAttackers[_w.Key].is_attacker == 1 ? _w.Key : _prevAttackers[_w.Key].target, _prevAttackers[_w.Key].is_attacker == 1 ? _prevAttackers[_w.Key].target : _w.Key, true);
                        }
                    }

                    continue;
                }

                // For pairs that do not involve the local player, an on_battle flip means a fight
                // has started (1) or has ended (0).
                if (_w.Value.on_battle != _prevAttackers[_w.Key].on_battle)
                {
                    if (_w.Value.on_battle == 1)
                    {
                        if (onPlayersMatches != null)
                        {
                            onPlayersMatches(isOurClanAttack ? _w.Key : _w.Value.target, isOurClanAttack ? _w.Value.target : _w.Key, _w.Value.is_attacker == 1 ? _w.Key : _w.Value.target, true);
                        }
                    }
                    else
                    {
                        if (onBattleEnd != null)
                        {
                            // Puts the attacker first when it is still alive, and otherwise the
                            // snapshot's target; the target comes from the snapshot because the
                            // live entry may have cleared it.
                            onBattleEnd(_w.Value.live == 1 ? _w.Key : _prevAttackers[_w.Key].target, _w.Value.live == 1 ? _prevAttackers[_w.Key].target : _w.Key, true);
                        }
                    }
                }

                if (_prevAttackers[_w.Key].on_battle == 0 && _w.Value.on_battle == 0 && (_prevAttackers[_w.Key].target != "0") && (_w.Value.target == "0") && (_w.Value.live == 1) && (_currentClanWar.data.defenders.users[_prevAttackers[_w.Key].target].live == 1))
                {
                    if (onBattleCancel != null)
                    {
                        onBattleCancel(_prevAttackers[_w.Key].is_attacker == 1 ? _w.Key : _prevAttackers[_w.Key].target, _prevAttackers[_w.Key].is_attacker == 1 ? _prevAttackers[_w.Key].target : _w.Key, true);
                    }
                }
            }

            // Reports the alive counts after every processed patch, whether or not an event fired.
            if (onPlayersChange != null)
            {
                onPlayersChange(friendPlayersCount, foePlayersCount);
            }
        }

        /// <summary>
        /// Checks the attacker side before the defender side and returns false for an id that is on
        /// neither.
        /// </summary>
        public bool isCustomPlayerLive(string playerId)
        {
            if (_currentClanWar.data.attackers.vector.Contains(playerId))
            {
                return _currentClanWar.data.attackers.users[playerId].live == 1;
            }
            else if (_currentClanWar.data.defenders.vector.Contains(playerId))
            {
                return _currentClanWar.data.defenders.users[playerId].live == 1;
            }
            return false;
        }

        /// <summary>
        /// Adapts the dispatcher's callback signature and ignores its argument.
        /// </summary>
        void updateCurrentWarState(object a)
        {
            clanWarChanges(null);
        }

        /// <summary>
        /// Walks every war and overwrites the selection as it goes, so the last matching war in
        /// enumeration order wins. A battle or prepared war found later replaces a finished war
        /// that was selected earlier.
        /// </summary>
        [UserStateHandler("clan.wars")]
        public void clanWarChanges(Dictionary<string, object> serverEvent)
        {
            bool _isClanInWar = false;
            bool _isItBattle = false;
            bool _isOurClanAttack = false;
            int _timeLeft = 0;
            int _periodTime = 0;
            string _clanWarEnemy = string.Empty;
            // Clearing the selection first means that a war which has dropped out of the map is no
            // longer used.
            _warId = string.Empty;

            if (_playerState.state.clan.wars == null)
            {
                // With no wars map, listeners get a one-element array that holds only the false
                // flag.
                _eventDispatcher.executeEvent("clan_war_state_change", new object[] { _isClanInWar });
                return;
            }

            IServerTime _servertime = TheGame.ioc.getClass<IServerTime>();

            foreach (KeyValuePair<string, GOClanWar> _w in _playerState.state.clan.wars)
            {
                if (_w.Value.status == ClanWarStatus.battle)
                {
                    _warId = _w.Key;

                    // Cancels and re-registers tracking of this war's data path on each pass, so
                    // battleChangedBefore and battleChangedAfter run on patches to it.
                    stateChangeTrackCancel(string.Format("clan.wars.{0}.data", _warId), battleChangedBefore, battleChangedAfter);
                    stateChangeTrack(string.Format("clan.wars.{0}.data", _warId), battleChangedBefore, battleChangedAfter);

                    _isClanInWar = true;
                    _isItBattle = true;
                    _isOurClanAttack = _w.Value.attacker == _playerState.state.clan.id;
                    DateTime _end = DateTime.ParseExact(_w.Value.ended_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime _start = DateTime.ParseExact(_w.Value.started_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    // Takes the war's full length in seconds; for example, a start of 12:00:00 and
                    // an end of 14:00:00 give 7200.
                    _periodTime = (int)(_end - _start).TotalSeconds;
                    _timeLeft = (int)(Utils.dateTimeToUnixTimeStamp(_end) - _servertime.serverOffset - Utils.dateTimeToUnixTimeStamp(_servertime.now));
                }

                if (_w.Value.status == ClanWarStatus.prepared)
                {
                    _warId = _w.Key;

                    _isClanInWar = true;
                    _isOurClanAttack = _w.Value.attacker == _playerState.state.clan.id;
                    DateTime _end = DateTime.ParseExact(_w.Value.ended_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime _start = DateTime.ParseExact(_w.Value.started_at, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    _periodTime = (int)(_end - _start).TotalSeconds;
                    _timeLeft = (int)(Utils.dateTimeToUnixTimeStamp(_end) - _servertime.serverOffset - Utils.dateTimeToUnixTimeStamp(_servertime.now));
                    _clanWarEnemy = _isOurClanAttack ? _w.Value.defender : _w.Value.attacker;

                    _isItBattle = false;
                    // Prepare notifications fire on every pass that sees a prepared war, not only
                    // on the first.
                    if (onClanWarPrepare != null)
                    {
                        onClanWarPrepare();
                    }

                    _eventDispatcher.executeEvent("clan_war_prepare", null);
                }

                if (_w.Value.status == ClanWarStatus.finish)
                {
                    // A war whose end was already announced is selected only if nothing was chosen
                    // earlier in the loop, so its data stays readable.
                    if (_showedWarEnd.Contains(_w.Key))
                    {
                        if (string.IsNullOrEmpty(_warId))
                        {
                            _warId = _w.Key;
                        }

                        continue;
                    }
                    // A newly finished war becomes the selection only when no active war was found
                    // earlier; the state flags stay false.
                    if (!_isClanInWar)
                    {
                        _warId = _w.Key;
                        _isClanInWar = false;
                        _isItBattle = false;
                    }

                    if (onClanWarEnd != null)
                    {
                        onClanWarEnd(_w.Key);
                    }

                    _eventDispatcher.executeEvent("clan_war_end", null);
                    _showedWarEnd.Add(_w.Key);
                }
            }

            // The arguments are sent in this order: in war, battle, seconds left, period length,
            // our clan attacks, and the enemy clan id, which is set only for a prepared war.
            _eventDispatcher.executeEvent("clan_war_state_change", new object[] { _isClanInWar, _isItBattle, _timeLeft, _periodTime, _isOurClanAttack, _clanWarEnemy });
        }

        public enum ClanWarSide
        {
            allies,
            enemies
        }
    }
}
