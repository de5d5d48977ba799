/*
 * Runs the clan war battle scene. Start scatters random meeting points (POBs), places a pooled
 * ship for each player on both sides, subscribes to clan war model events and derives the local
 * player's initial state from server data. Model events for matches, finished and cancelled
 * battles send ship pairs to a free POB and update their labels. Player clicks drive a small state
 * machine (waiting, searching, opponent found or not, waiting for battle start, under attack) that
 * is mirrored into Animator parameters and the battle screen. The search mediator and the prepare
 * timer are static, so a battle result left by an earlier search is replayed when the scene starts
 * again; clear() resets them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Common;
using Core;
using Data.GameObjects;
using Game;
using Game.Clan.ClanWar;
using Data;
using Data.GameObjects.Clan;
using GameGraphics;
using Game.ShipsBattle;
using GameGUI.Notification;
using Firebase.Analytics;

public class ShipsBattleController : MonoBehaviour
{
    public enum ClanWarPlayerState
    {
        die,

        waiting,
        search_opponent,
        opponent_found,
        opponent_not_found,
        waiting_for_start_battle,

        under_attack,
        under_attack_in_battle
    }

    private const string LogTag = "ShipsBattleController";
    private const string FriendsShipPoolName = "FriendsShips_Pool";
    private const string FoeShipPoolName = "FoesShips_Pool";
    private const string IsLiveParam = "IsLive";
    private const string IsUnderAttackParam = "IsUnderAttack";
    private const string IsUnderAttackInBattleParam = "IsUnderAttackInBattle";
    private const string SearchOpponentParam = "SearchOpponent";
    private const string OpponentFoundParam = "OpponentFound";
    private const string OpponentNotFoundParam = "OpponentNotFound";
    private const string WaitForBattleStartParam = "WaitForBattleStart";
    private const string WaitCompleteParam = "WaitComplete";
    private const float SearchTimeMin = 1.5f;
    private const float SearchTimeMax = 3.0f;

    private class MatchData
    {
        public string friendId;
        public string foeId;
        public string attackerId;
    }

    [SerializeField]
    private ShipRegionPresenter _shipRegionPresenter;

    /// <summary>
    /// Number of POBs created in generatePOBs; POBsRange is the side of the square around
    /// POBsStartCenter in which they are scattered.
    /// </summary>
    public int maximumPOBs = 60;
    [Range(0f, 500f)]
    public float POBsRange = 400;
    public Vector3 POBsStartCenter;
    [Range(0f, 500f)]
    public float startPositionsRange = 150;
    public Vector3 friendsStartCenter;
    public Vector3 foesStartCenter;
    /// <summary>
    /// Minimum spacing between placed objects, as a fraction of the half range; with POBsRange 400
    /// the half range is 200 and POBs stay at least 50 apart.
    /// </summary>
    [Range(0f, 1f)]
    public float minimumRange = 0.25f;
    /// <summary>
    /// Distance of each ship's meeting point from its POB centre; the two ships of a pair sit on
    /// opposite sides.
    /// </summary>
    [Range(0f, 30f)]
    public float twoPointsRadius = 15f;

    public Animator stateAnim;

    public GameGUI.ShipBattle shipBattleScreen;

    private GameObject _friendsShipsPool;
    private GameObject _foesShipsPool;

    /// <summary>
    /// Static so they outlive this component: the mediator carries a pending battle result into the
    /// next Start, and the task is the timer that cancels an unstarted battle.
    /// </summary>
    private static GUIClanWarMediator _clanWarMediator;
    private static ISchedulerTask _schedulerTask;

    private ISchedulerTask _searchTask;

    private Dictionary<string, Transform> _POBs = new Dictionary<string, Transform>();
    private Dictionary<string, Transform> _friendsFleet = new Dictionary<string, Transform>();
    private Dictionary<string, Transform> _foesFleet = new Dictionary<string, Transform>();
    /// <summary>
    /// Names of POBs already handed out by getPOB, so later matches prefer other points.
    /// </summary>
    private List<string> _usedPOBs = new List<string>();

    private LazyInjection<ILog> _log = new LazyInjection<ILog>();
    private LazyInjection<IUsersLibrary> _usersLibrary = new LazyInjection<IUsersLibrary>();
    private LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();
    private LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
    private LazyInjection<IClanWarModel> _clanWarModel = new LazyInjection<IClanWarModel>();

    /// <summary>
    /// Time the current search began; onSearchComplete uses it to keep the searching state visible
    /// for about three seconds.
    /// </summary>
    private DateTime _lastSearchOponnentStarted;

    private ClanWarPlayerState _currentState;
    private bool _isClickActive = false;
    /// <summary>
    /// Holds a match in which the local player is the attacker until the search reaches
    /// opponent_found, so the ships only sail once the search animation has run.
    /// </summary>
    private MatchData _matchData;

    private String _warId;

    private BattleShip _playerShip;

    void Awake()
    {
        // Picks the first clan war whose status is battle; its key is the war id passed to the
        // mediator by searchBattle.
        foreach (var war in _playerState.instance.state.clan.wars)
        {
            if (war.Value.status == ClanWarStatus.battle)
            {
                _warId = war.Key;
                break;
            }
        }
    }

    void Start()
    {
        _friendsShipsPool = GameObject.Find(FriendsShipPoolName);
        _foesShipsPool = GameObject.Find(FoeShipPoolName);

        generatePOBs();

        _usersLibrary.instance.onUserUpdate += userUpdate;
        _clanWarModel.instance.onPlayersMatches += playersMatched;
        _clanWarModel.instance.onPlayerInBattle += playerInBattle;
        _clanWarModel.instance.onBattleEnd += battleFinished;
        _clanWarModel.instance.onBattleCancel += battleCancel;
        _clanWarModel.instance.onPlayersChange += playersCountChange;
        shipBattleScreen.onClick += click;
        var players = _clanWarModel.instance.getPlayersData();
        // The friend side is whichever of attacker or defender clan matches the local player's
        // clan; the foe side is the other one.
        var friends = _clanWarModel.instance.getPlayers(_playerState.instance.state.clan.id == _clanWarModel.instance.attackerClan ? _clanWarModel.instance.attackerClan : _clanWarModel.instance.defenderClan);
        var foes = _clanWarModel.instance.getPlayers(_playerState.instance.state.clan.id == _clanWarModel.instance.attackerClan ? _clanWarModel.instance.defenderClan : _clanWarModel.instance.attackerClan);

        // When a result is pending from an earlier search, the local player and the rival are
        // forced to true so their ships are placed and the replayed fight in updateWarState has
        // both ships.
        if (_clanWarMediator != null && _clanWarMediator.battleResult.HasValue)
        {
            if (friends.ContainsKey(_playerState.instance.id))
            {
                friends[_playerState.instance.id] = true;
            }
            if (foes.ContainsKey(_clanWarMediator.rivalId))
            {
                foes[_clanWarMediator.rivalId] = true;
            }
        }

        createFleets(_friendsShipsPool, _friendsFleet, friends, friendsStartCenter, 15f);
        createFleets(_foesShipsPool, _foesFleet, foes, foesStartCenter, 15f);

        _shipRegionPresenter.initLables(_friendsFleet, false);
        _shipRegionPresenter.initLables(_foesFleet, true);

        _shipRegionPresenter.init(_clanWarModel.instance.attackerClan == _clanWarModel.instance.friendClanInfo.real_id,
            _clanWarModel.instance.friendClanInfo, _clanWarModel.instance.foeClanInfo, () => _clanWarModel.instance.timeLeft);

        var playerData = players[_playerState.instance.id];
        // Dead if live is 0; with a target other than empty or "0", an attacker waits for the
        // battle start, and a defender is under attack, in battle if on_battle is 1; otherwise
        // waiting. isInitialState keeps restored states from starting the prepare timer.
        changeCurrentState(playerData.live == 0 ?
            ClanWarPlayerState.die :
            !String.IsNullOrEmpty(playerData.target) && playerData.target != "0" ?
                (playerData.is_attacker == 1 ?
                    ClanWarPlayerState.waiting_for_start_battle :
                    (playerData.on_battle == 1 ?
                        ClanWarPlayerState.under_attack_in_battle :
                        ClanWarPlayerState.under_attack)) :
                ClanWarPlayerState.waiting, true);

        StartCoroutine(initState());

        updateWarState();

        playersCountChange(_clanWarModel.instance.friendPlayersCount, _clanWarModel.instance.foePlayersCount);
        // Frames the local player's ship, or the friends' start centre if the player has no ship,
        // from 10 units left and 30 units back.
        Position4D cameraPosition = _playerShip != null 
            ? new Position4D(_playerShip.transform.position.x - 10f, _playerShip.transform.position.y, _playerShip.transform.position.z - 30f, 25f) 
            : new Position4D(friendsStartCenter.x - 10f, friendsStartCenter.y, friendsStartCenter.z - 30f, 25f);

        TheGame.ioc.getClass<Game.ISceneObjects>(false).playerCamera.setPosition(cameraPosition);

        TheGame.ioc.getClass<IGUINotificationAggregator>(false).seenNotifications(NotificationType.ClanWar);
    }

    private System.Collections.IEnumerator initState()
    {
        // Waits one frame so the Initialized trigger is set only after Start has finished setting
        // the initial state parameters.
        yield return null;
        stateAnim.SetTrigger("Initialized");
    }

    void OnDestroy()
    {
        _usersLibrary.instance.onUserUpdate -= userUpdate;
        _clanWarModel.instance.onPlayersMatches -= playersMatched;
        _clanWarModel.instance.onBattleEnd -= battleFinished;
        _clanWarModel.instance.onBattleCancel -= battleCancel;
        _clanWarModel.instance.onPlayersChange -= playersCountChange;
        _clanWarModel.instance.onPlayerInBattle -= playerInBattle;

        // Ship handlers were attached in createFleets and are removed here, because the pooled
        // ships can outlive this controller.
        unsubscribeShips(_foesFleet);
        unsubscribeShips(_friendsFleet);

        if (_searchTask != null)
        {
            _scheduler.instance.remove(_searchTask);
            _searchTask = null;
        }
    }

    public static void clear()
    {
        _clanWarMediator = null;
        _schedulerTask = null;
    }

    private void unsubscribeShips(Dictionary<string, Transform> fleet)
    {
        if (fleet == null)
        {
            return;
        }

        // Skips entries whose Transform has been destroyed, since Unity's null comparison is true
        // for destroyed objects.
        foreach (KeyValuePair<string, Transform> item in fleet)
        {
            if (item.Value != null)
            {
                item.Value.GetComponent<BattleShip>().onShipStopped -= shipStoped;
                item.Value.GetComponent<BattleShip>().onDestroyed -= shipDestroyed;
            }
        }
    }

    private void playersCountChange(int friendsCount, int foeCounts)
    {
        _shipRegionPresenter.updateUsersCount(friendsCount, foeCounts);
    }

    private void updateWarState()
    {
        // Replays the pending fight without animation, with the local player as attacker. After
        // 0.5 s the result is applied: battleResult true makes the player the winner. The mediator
        // is then cleared so the replay runs only once.
        if (_clanWarMediator != null && _clanWarMediator.battleResult.HasValue)
        {
            playersMatched(_playerState.instance.id, _clanWarMediator.rivalId, _playerState.instance.id, false);
            StartCoroutine(initialFinished(_clanWarMediator.battleResult.Value ? _playerState.instance.id : _clanWarMediator.rivalId,
                _clanWarMediator.battleResult.Value ? _clanWarMediator.rivalId : _playerState.instance.id));
            _clanWarMediator = null;
        }

        _clanWarModel.instance.updateBattles();
    }

    System.Collections.IEnumerator initialFinished(String winnerId, String looserId)
    {
        yield return new WaitForSecondsRealtime(0.5f);

        // changeState is false, so the replay moves the ships but leaves the local player's state
        // as Start set it.
        battleFinished(winnerId, looserId, false);
    }

    private void playersMatched(string friendID, string foeID, string attackerId, bool animate)
    {
        // The local player's own attack is deferred into _matchData and started when the state
        // reaches opponent_found; a defender match runs at once.
        if (attackerId == _playerState.instance.id && animate)
        {
            _matchData = new MatchData() {friendId = friendID, foeId = foeID, attackerId = attackerId};
            return;
        }
        matchTwoShips(friendID, foeID, attackerId, animate);

        // An animated match that names the local player as the friend side means the player has
        // been attacked.
        if (friendID == _playerState.instance.id && animate)
        {
            changeCurrentState(ClanWarPlayerState.under_attack);
        }
    }

    private void playerInBattle()
    {
        changeCurrentState(ClanWarPlayerState.under_attack_in_battle);
    }

    private void matchTwoShips(string friendID, string foeID, string attackerId, bool animate)
    {
        Transform friendShipTransform;
        // Each id is looked up in both fleets, because the friend and foe arguments are not tied
        // to this client's sides; if either ship is missing nothing happens.
        if (_friendsFleet.TryGetValue(friendID, out friendShipTransform) || _foesFleet.TryGetValue(friendID, out friendShipTransform))
        {
            Transform foeShipTransform;
            if (_friendsFleet.TryGetValue(foeID, out foeShipTransform) || _foesFleet.TryGetValue(foeID, out foeShipTransform))
            {
                Transform POB = getPOB(friendShipTransform, foeShipTransform, true);
                if (!POB)
                {
                    _log.instance.LogError(LogTag, "Can't find unoccupied POB");
                    return;
                }

                BattleShip friendShip = friendShipTransform.GetComponent<BattleShip>();
                friendShip.isAttacker = friendID == attackerId;
                BattleShip foeShip = foeShipTransform.GetComponent<BattleShip>();
                foeShip.isAttacker = foeID == attackerId;

                // Only the match in which the friend side attacks gets the click callback, so that
                // match label can open the prepare screen.
                if (friendID == attackerId)
                {
                    _shipRegionPresenter.changeStateOnMatch(friendID, friendShipTransform, foeID, foeShipTransform, attackerId, POB, click);
                }
                else
                {
                    _shipRegionPresenter.changeStateOnMatch(friendID, friendShipTransform, foeID, foeShipTransform, attackerId, POB, null);
                }

                sailToPOB(POB, friendShip, foeShip, animate);
            }
        }
    }

    private void sailToPOB(Transform POB, BattleShip friendShip, BattleShip foeShip, bool animate)
    {
        // The angles lie within 10 degrees of 180, and the inverse one is 180 less. With 180 and
        // 0, a radius of 15 puts point1 15 units left of the POB and point2 15 units right; z is
        // then nudged by 3 to 6 units apart.
        var randomAngle = UnityEngine.Random.Range(170f, 190f);
        var randomInvertAngle = randomAngle - 180;
        float x1 = POB.position.x + twoPointsRadius * Mathf.Cos(randomAngle * Mathf.Deg2Rad);
        float z1 = POB.position.z + twoPointsRadius * Mathf.Sin(randomAngle * Mathf.Deg2Rad);
        float x2 = POB.position.x + twoPointsRadius * Mathf.Cos(randomInvertAngle * Mathf.Deg2Rad);
        float z2 = POB.position.z + twoPointsRadius * Mathf.Sin(randomInvertAngle * Mathf.Deg2Rad);
        Vector3 point1 = new Vector3(x1, 0, z1 - UnityEngine.Random.Range(3f, 6f));
        Vector3 point2 = new Vector3(x2, 0, z2 + UnityEngine.Random.Range(3f, 6f));

        // The start centres are shifted in opposite x directions by the same random amount, and
        // the look targets are the directions from those shifted centres to the POB.
        var randomXStart = UnityEngine.Random.Range(-100f, 100f);
        var dropShipsStartCenter = foesStartCenter + new Vector3(randomXStart, 0, 0);
        var respawnShipsStartCenter = friendsStartCenter + new Vector3(-randomXStart, 0, 0);
        var startLookPointEnemy = POB.position - respawnShipsStartCenter;
        var startLookPointFriend = POB.position - dropShipsStartCenter;

        // Animated ships sail and later trigger shipStoped; otherwise both ships are placed at
        // once, and only the friend ship's stop handling runs, with isInitial set.
        if (animate)
        {
            friendShip.setDestination(point1);
            foeShip.setDestination(point2);
            friendShip.lookTarget = startLookPointEnemy;
            foeShip.lookTarget = startLookPointFriend;
        }
        else
        {
            friendShip.setInitState(point1, startLookPointEnemy);
            foeShip.setInitState(point2, startLookPointFriend);
            shipStopedWithInitial(friendShip, true);
        }
    }

    /// <summary>
    /// Both ships get setBattleEnd(true, animate); only a live cancel involving the local player
    /// returns it to waiting.
    /// </summary>
    private void battleCancel(string attackerId, string defenderId, bool animate)
    {
        Transform battlerShip;
        if (_friendsFleet.TryGetValue(attackerId, out battlerShip) || _foesFleet.TryGetValue(attackerId, out battlerShip))
        {
            battlerShip.GetComponent<BattleShip>().setBattleEnd(true, animate);
        }

        Transform loserShip;
        if (_friendsFleet.TryGetValue(defenderId, out loserShip) || _foesFleet.TryGetValue(defenderId, out loserShip))
        {
            loserShip.GetComponent<BattleShip>().setBattleEnd(true, animate);
        }
        _shipRegionPresenter.afterShipBattleCancel(attackerId, defenderId);

        if (animate)
        {
            if (attackerId == _playerState.instance.id || defenderId == _playerState.instance.id)
            {
                changeCurrentState(ClanWarPlayerState.waiting);
            }
        }
    }

    private void battleFinished(string winnerID, string looserID, bool changeState)
    {
        Transform winnerShip;
        // The winner ship gets setBattleEnd(true, true) and the loser false; the animation flag is
        // always true here, even during the replay from updateWarState.
        if (_friendsFleet.TryGetValue(winnerID, out winnerShip) || _foesFleet.TryGetValue(winnerID, out winnerShip))
        {
            winnerShip.GetComponent<BattleShip>().setBattleEnd(true, true);
        }

        Transform looserShip;
        if (_friendsFleet.TryGetValue(looserID, out looserShip) || _foesFleet.TryGetValue(looserID, out looserShip))
        {
            looserShip.GetComponent<BattleShip>().setBattleEnd(false, true);
        }

        _shipRegionPresenter.afterShipBattleFinished(looserID);

        if (changeState)
        {
            if (winnerID == _playerState.instance.id)
            {
                changeCurrentState(ClanWarPlayerState.waiting);
            }
            if (looserID == _playerState.instance.id)
            {
                changeCurrentState(ClanWarPlayerState.die);
            }
        }
    }

    private Transform getPOB(Transform friend, Transform foe, bool withCondition = true)
    {
        // Counts every entry, used or not, so the last POB in enumeration order is accepted
        // without the distance check.
        int maximumLoops = 0;
        foreach (KeyValuePair<string, Transform> item in _POBs)
        {
            maximumLoops++;
            if (_usedPOBs.Contains(item.Key))
            {
                continue;
            }

            float friendDist = Vector3.Distance(friend.position, item.Value.position);
            float foeDist = Vector3.Distance(foe.position, item.Value.position);
            // Ratio of the two ships' distances to the POB; a friend 40 away and a foe 50 away
            // gives 0.8, within 0.75 to 1.25, so the POB is taken and marked used.
            float unidist = friendDist / foeDist;
            if (maximumLoops != _POBs.Count)
            {
                if (unidist > 1.25f || unidist < 0.75f)
                {
                    continue;
                }
            }
            _usedPOBs.Add(item.Key);
            return item.Value;            
        }

        // When every POB is used, a random POB key is picked, which may already be in use; if the
        // pick throws, for example when there are no POBs, the result is null, which matchTwoShips
        // logs.
        List<string> keyList = new List<string>(_POBs.Keys);
        try
        {
            return _POBs[keyList[UnityEngine.Random.RandomRange(0, keyList.Count - 1)]];
        }
        catch
        {
            return null;
        }
    }

    private void createFleets(GameObject shipsPool, Dictionary<string, Transform> fleet, Dictionary<string, bool> users, Vector3 startCenter, float randomRotation)
    {
        var shipsInPool = shipsPool.GetComponentsInChildren<BattleShip>(true);
        int i = -1;
        var isCenter = true;
        // Users are paired with pool ships by position: the n-th user gets the n-th BattleShip in
        // the pool. Users beyond the pool size get no ship, and a user whose value is false has
        // its slot's ship hidden.
        foreach (KeyValuePair<string, bool> item in users)
        {
            i++;

            if (shipsInPool.Length <= i)
            {
                continue;
            }

            Transform ship = shipsInPool[i].transform;
            if (!item.Value)
            {
                ship.gameObject.SetActive(false);
                continue;
            }

            string id = item.Key;
            // Only the first ship of a fleet uses initial, taking the first random sample with no
            // spacing check; later ships keep the minimum spacing from ships already in the fleet.
            ship.position = findNewPosition(startPositionsRange / 2, startCenter, fleet, isCenter);
            ship.GetComponent<Buoyancy>().TargetOceanPos = new Vector2(ship.position.x, ship.position.z);
            ship.LookAt(new Vector3(UnityEngine.Random.Range(-randomRotation, randomRotation), 0, UnityEngine.Random.Range(-randomRotation, randomRotation)) + POBsStartCenter);
            ship.gameObject.SetActive(true);
            shipsInPool[i].shipID = id;
            // Handlers are removed before being added, so a pooled ship reused by a later scene
            // has only one subscription.
            shipsInPool[i].onShipStopped -= shipStoped;
            shipsInPool[i].onShipStopped += shipStoped;
            shipsInPool[i].onDestroyed -= shipDestroyed;
            shipsInPool[i].onDestroyed += shipDestroyed;
            if (id == _playerState.instance.id)
            {
                _playerShip = shipsInPool[i];
            }

            fleet.Add(id, ship);
            // Sets the ship's online look straight away; for other users this may finish later
            // through the users library callback.
            userUpdate(id);
            isCenter = false;
        }
    }

    private void generatePOBs()
    {
        for (int i = 0; i < maximumPOBs; i++)
        {
            GameObject obj = new GameObject("POB_" + (i + 1));
            obj.AddComponent<SceneObject>();
            // Each new POB keeps its distance from the POBs created before it; the name "POB_n" is
            // the key used by _usedPOBs.
            obj.transform.position = findNewPosition(POBsRange / 2, POBsStartCenter, _POBs);
            obj.transform.SetParent(transform);
            _POBs.Add(obj.name, obj.transform);
        }
    }

    private Vector3 findNewPosition(float range, Vector3 initialPosition, Dictionary<string, Transform> dict, bool initial = false)
    {
        Vector3 newPosition = Vector3.zero;
        // Tries up to 1000 random points in the square of half side range around initialPosition,
        // at height 5.3, and accepts the first one that is at least range * minimumRange away from
        // every Transform in dict. If all tries fail, it returns Vector3.zero.
        for (int y = 0; y < 1000; y++)
        {
            newPosition = new Vector3(UnityEngine.Random.Range(-range, range) + initialPosition.x, 5.3f, UnityEngine.Random.Range(-range, range) + initialPosition.z);
            if (initial)
            {
                return newPosition;
            }
            int i = 0;
            foreach (Transform POB in dict.Values)
            {
                float distance = Vector3.Distance(POB.position, newPosition);
                if (distance < range * minimumRange)
                {
                    i = 0;
                    break;
                }
                i++;
                if (i == dict.Count)
                {
                    return newPosition;
                }
            }
        }
        return Vector3.zero;
    }

    private void shipDestroyed(BattleShip ship)
    {
        ship.gameObject.SetActive(false);
    }

    private void shipStoped(BattleShip ship)
    {
        shipStopedWithInitial(ship, false);
    }

    private void shipStopedWithInitial(BattleShip ship, bool isInitial)
    {
        // For the local player's attacking ship, an animated arrival moves the state to
        // waiting_for_start_battle; other ships only show their match label.
        if (ship.shipID == _playerState.instance.id && ship.isAttacker)
        {
            if (!isInitial)
            {
                changeCurrentState(ClanWarPlayerState.waiting_for_start_battle);
            }
            // Starts the attacker's countdown label from the mediator's prepare time; without a
            // mediator (a match restored on entry, no search ran) no countdown is shown.
            _shipRegionPresenter.activateMatchLabel(ship.shipID,
                _clanWarMediator != null ? _clanWarMediator.prepareRemainTime : -1, ClanGOHelper.playerClanData.war.attack_time);
        }
        else
        {
            _shipRegionPresenter.activateMatchLabel(ship.shipID);
        }
    }

    void userUpdate(string userId)
    {
        // The local player is always shown online; other users' status comes from the users
        // library callback.
        if (userId == _playerState.instance.id)
        {
            changeShipOnline(userId, true);
        }
        else
        {
            _usersLibrary.instance.getUser(userId,
                (GOUserInfo user) => { changeShipOnline(userId, user.status == ProfileStatus.online); });
        }
    }

    private void changeShipOnline(string userID, bool isOnline)
    {
        Transform ship;
        if (_friendsFleet.TryGetValue(userID, out ship) || _foesFleet.TryGetValue(userID, out ship))
        {
            if (ship != null && ship.GetComponent<BattleShip>() != null)
            {
                ship.GetComponent<BattleShip>().setOnline(isOnline);
            }
        }
    }

    void searchBattle(object obj)
    {
        searchBattle();
    }

    void searchBattle()
    {
        // Each search builds a new mediator from the IoC container. Its prepare-close event maps
        // to the parameterless battleCancel, which drops the timer and cancels the battle.
        _lastSearchOponnentStarted = DateTime.Now;
        _clanWarMediator = IoCUtility.instantiateWithDependencies<GUIClanWarMediator>(TheGame.ioc);
        _clanWarMediator.initBattle(_warId, new Game.Battle.BattleFlowParameters(), onSearchComplete);
        _clanWarMediator.onBattleStarted += battleStarted;
        _clanWarMediator.onPrepareClose += battleCancel;
    }

    void onSearchComplete(object a)
    {
        onSearchComplete();
    }

    void battleStarted()
    {
        _clanWarMediator.onBattleStarted -= battleStarted;

        if (_schedulerTask != null)
        {
            TheGame.ioc.getClass<IScheduler>(false).remove(_schedulerTask);
        }

        _clanWarModel.instance.additionalTime = 0;
    }

    void battleCancel()
    {
        if (_schedulerTask != null)
        {
            TheGame.ioc.getClass<IScheduler>(false).remove(_schedulerTask);
        }

        if (_clanWarMediator != null)
        {
            _clanWarMediator.cancelBattle();
        }
    }

    void onSearchComplete()
    {
        // If less than three seconds have passed since the search started, this check runs again
        // after a delay. The cast comes before the multiply, so a random 2.4 becomes 2 and the
        // delay is 2000 ms.
        if ((DateTime.Now - _lastSearchOponnentStarted).Seconds < 3)
        {
            _scheduler.instance.schedule((int)UnityEngine.Random.Range(SearchTimeMin, SearchTimeMax) * 1000, onSearchComplete);
        }
        else
        {
            changeCurrentState(_clanWarMediator != null && _clanWarMediator.isBattleFound ?
                ClanWarPlayerState.opponent_found :
                ClanWarPlayerState.opponent_not_found);
            if (_clanWarMediator.isBattleFound)
            {
                // additionalTime is the delay in seconds before the next searchBattle in the
                // search_opponent branch, so a found opponent postpones the next search by 10
                // seconds.
                _clanWarModel.instance.additionalTime = 10;
            }
        }
    }

    private void changeCurrentState(ClanWarPlayerState newState, bool isInitialState = false)
    {
        // The branches are separate checks, but each tests a different state value, so only one
        // runs per call; click is enabled only in waiting and waiting_for_start_battle.
        if (newState == ClanWarPlayerState.die)
        {
            stateAnim.SetBool(IsLiveParam, false);
            stateAnim.SetBool(IsUnderAttackParam, false);
        }

        if (newState == ClanWarPlayerState.waiting)
        {
            _isClickActive = true;
            stateAnim.SetTrigger(WaitCompleteParam);
            stateAnim.SetBool(IsUnderAttackParam, false);
        }

        if (newState == ClanWarPlayerState.search_opponent)
        {
            _isClickActive = false;

            if (_searchTask != null)
            {
                _scheduler.instance.remove(_searchTask);
                _searchTask = null;
            }

            // The search starts after additionalTime seconds, which is 0 unless a previous search
            // found an opponent or battleStarted has not yet reset it.
            _searchTask = _scheduler.instance.schedule(_clanWarModel.instance.additionalTime * 1000, searchBattle);

            stateAnim.SetTrigger(SearchOpponentParam);
        }
        if (newState == ClanWarPlayerState.opponent_found)
        {
            _isClickActive = false;

            if (_matchData != null)
            {
                matchTwoShips(_matchData.friendId, _matchData.foeId, _matchData.attackerId, true);
                _matchData = null;
            }

            // A live transition sets the prepare end time to attack_time seconds from now and
            // replaces any earlier timer with one that cancels the battle when that time runs out.
            // Restored states skip this, because there may be no mediator.
            if (!isInitialState)
            {
                _clanWarMediator.prepareEndTime = DateTime.Now.AddSeconds(ClanGOHelper.playerClanData.war.attack_time);

                if (_schedulerTask != null)
                {
                    _scheduler.instance.remove(_schedulerTask);
                    _schedulerTask = null;
                }

                _schedulerTask = _scheduler.instance.schedule(ClanGOHelper.playerClanData.war.attack_time * 1000, obj =>
                {
                    if (_clanWarMediator != null)
                    {
                        _clanWarMediator.cancelBattle();
                    }
                });
            }

            stateAnim.SetTrigger(OpponentFoundParam);
        }
        if (newState == ClanWarPlayerState.opponent_not_found)
        {
            _isClickActive = false;
            // The failed search result is shown for 3 seconds before the player returns to
            // waiting.
            _scheduler.instance.schedule(3000, obj =>
            {
                changeCurrentState(ClanWarPlayerState.waiting);
            });
            stateAnim.SetTrigger(OpponentNotFoundParam);
        }
        if (newState == ClanWarPlayerState.waiting_for_start_battle)
        {
            _isClickActive = true;

            if (!isInitialState)
            {
                _clanWarMediator.prepareEndTime = DateTime.Now.AddSeconds(ClanGOHelper.playerClanData.war.attack_time);

                if (_schedulerTask != null)
                {
                    _scheduler.instance.remove(_schedulerTask);
                    _schedulerTask = null;
                }

                _schedulerTask = _scheduler.instance.schedule(ClanGOHelper.playerClanData.war.attack_time * 1000, obj =>
                {
                    if (_clanWarMediator != null)
                    {
                        _clanWarMediator.cancelBattle();
                    }
                });
            }

            // Clears any pending WaitComplete trigger so it cannot fire after the animator has
            // entered the wait-for-battle state.
            stateAnim.ResetTrigger(WaitCompleteParam);
            stateAnim.SetTrigger(WaitForBattleStartParam);
        }
        if (newState == ClanWarPlayerState.under_attack)
        {
            _isClickActive = false;

            if (_searchTask != null)
            {
                _scheduler.instance.remove(_searchTask);
                _searchTask = null;
            }

            stateAnim.SetBool(IsUnderAttackParam, true);
        }
        if (newState == ClanWarPlayerState.under_attack_in_battle)
        {
            _isClickActive = false;
            stateAnim.SetBool(IsUnderAttackParam, true);
            stateAnim.SetTrigger(IsUnderAttackInBattleParam);
        }

        // The screen gets the enum name, for example "opponent_found", and the state is stored
        // last so branches above still see the previous _currentState.
        shipBattleScreen.changeCurrentState(newState.ToString());
        _log.instance.LogFormat(LogTag, "Current state: {0}", newState);
        _currentState = newState;
    }

    private void click()
    {
        if (!_isClickActive)
        {
            return;
        }
        // The second check reads _currentState after the first may have changed it to
        // search_opponent, so one click never both starts a search and opens the prepare screen.
        if (_currentState == ClanWarPlayerState.waiting)
        {
            changeCurrentState(ClanWarPlayerState.search_opponent);
        }
        if (_currentState == ClanWarPlayerState.waiting_for_start_battle && _clanWarMediator != null)
        {
            _clanWarMediator.showPrepare();
        }
    }

    void OnDrawGizmos()
    {
    }
}
