/*
 * Tracks the player's clan league and division from clan_division_info server messages and turns
 * them into ladder data. divisionMessageHandler merges each message into divisionMessage.
 * cashMyLeagueParameters then caches league, division, promotion and demotion values and rebuilds
 * leagueOrder. getDivisionInfo, called later, records league changes against a remotely saved
 * value and asks the clan model about every clan in the division and their war targets. When that
 * info arrives, loadClanList builds the ranked ladder with each clan's war state. LeagueReg
 * registers the model in the IoC container.
 */
using Data.GameObjects;
using Data.GameObjects.Clan;
using Data.GameObjects.League;
using Data.Server;
using Data.Server.Clan;
using GameGUI.Windows;
using GameGUI.Windows.HeroCollection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameGUI.Windows.Clan
{
    public class LeagueReg : Core.IServiceInitializer
    {
        public void registerServices(Core.IIoC ioc)
        {
            ioc.register<ILeagueModel, LeagueModel>();
        }
    }

    /// <summary>
    /// Last league seen for a clan, saved remotely under last_leagueInfo so that
    /// checkLastLeagueInfo can detect a change.
    /// </summary>
    public class RemoteLeagueStorage
    {
        public string clanId;
        public string leagueId;
    }


    public class LeagueModel : Game.ServerModel, ILeagueModel
    {
        private const string LogTag = "LeagueModel";
        private const string LastLeagueRemoteKey = "last_leagueInfo";
        private ILog _log;
        private readonly LazyInjection<Game.IPlayerState> _playerState = new LazyInjection<Game.IPlayerState>();
        private readonly LazyInjection<IHeroCollectionModel> _heroCollectionModel = new LazyInjection<IHeroCollectionModel>();
        private readonly LazyInjection<Game.IGameModel> _gameModel = new LazyInjection<Game.IGameModel>();
        private readonly LazyInjection<IClanModel> _clanModel = new LazyInjection<IClanModel>();
        private readonly Server.IServerTime _serverTime;
        

        /// <summary>
        /// Each server message is merged into this object rather than replacing it, and most
        /// getters read from it.
        /// </summary>
        DivisionMessage divisionMessage = new DivisionMessage();

        /// <summary>
        /// Null until the first division message; the demotion and promotion getters report 0 until
        /// then.
        /// </summary>
        private int? _demotion;
        private int? _promotion;
        private int _clanCount;
        private string _myleague;
        /// <summary>
        /// -1 when the current league sits earlier in leagueOrder than the saved one, 1 for any
        /// other change, 0 when unchanged. A league missing from leagueOrder counts as index -1.
        /// </summary>
        private int _changeLeague;

        public event Action<List<Data.GameObjects.Clan.GOClanMeta>> onClanLadderReceived;

        public event Action onWarInitError;

        public event Action onDivisionUpdate;

        public event Action<List<Data.GameObjects.Clan.GOClanMeta>> onClanInfoLeagueReceived;

        public long seasonEnd
        {
            get
            {
                return divisionMessage.meta.season.ended_at;
            }

        }

        public string myLeague
        {
            get
            {
                return _myleague;
            }
        }

        public string lastLeague { get; private set; }

        public int changeLeague
        {
            get
            {
                return _changeLeague;
            }
        }

        public int demotion
        {
            get
            {
                return _demotion ?? 0;
            }
        }

        public int promotion
        {
            get
            {
                return _promotion ?? 0;
            }
        }

        public int clanCount
        {
            get
            {
                return _clanCount;
            }
        }

        public List<LeagueRibbonInfo> leagueOrder { get; private set; }
        public string myDivisionId { get; private set; }

        public LeagueModel(ILog log, Server.IServer server, Platform.IPlatformStuff platform, Server.IServerTime serverTime)
            : base(log, server, true)
        {
            _log = log;
            _serverTime = serverTime;
        }

        public void clanWarInit(int clanId, int time)
        {
            _server.sendMessage(new SMClanInitWar(clanId, time));
        }

        /// <summary>
        /// Raises onWarInitError only when message is clans_on_war; the status key must be present,
        /// but its value is not checked.
        /// </summary>
        [Game.UserStateHandler("service_clan.result")]
        public void serveceClanResult(Dictionary<string, object> resultDict)
        {
            if (resultDict != null && resultDict.ContainsKey("status") && resultDict.ContainsKey("message") &&
                resultDict["message"] as string == "clans_on_war" && onWarInitError != null)
            {
                onWarInitError();
            }
        }

        /// <summary>
        /// Merging keeps fields that earlier messages set and this one leaves out. Caching runs
        /// before the event, so onDivisionUpdate listeners see the recomputed league values.
        /// </summary>
        [Server.ServerMessageHandler("clan_division_info")]
        public void divisionMessageHandler(Dictionary<string, object> serverEvent)
        {
            Common.MergeObject.mergeObject(divisionMessage, serverEvent, Common.MergeObject.MergeCommand.Merge);
            cashMyLeagueParameters();
            if (onDivisionUpdate != null)
                onDivisionUpdate();
        }

        /// <summary>
        /// Needs a division message to have been handled first, because checkLastLeagueInfo reads
        /// myLeague and leagueOrder. Returns without requesting anything when our clan is not in
        /// its division. The requested ids are the division order plus any war targets,
        /// deduplicated, so opponents outside the division are loaded too.
        /// </summary>
        public void getDivisionInfo()
        {
            var clanDivision = divisionMessage.meta.division;
            checkLastLeagueInfo();
            if (divisionMessage.divisions.ContainsKey(clanDivision))
            {
                var clans = divisionMessage.divisions[clanDivision].clans;
                if (clans != null)
                {
                    if (!clans.ContainsKey(_playerState.instance.state.clan.id))
                    {
                        _log.Log(LogTag, "Division doesn't contains our clan!");
                        return;
                    }
                    // The count comes from order, which loadClanList walks; clans present in clans
                    // but absent from order are not shown.
                    _clanCount = divisionMessage.divisions[clanDivision].order.Count;

                    List<string> allClanIds = divisionMessage.divisions[clanDivision].order.Select(clanId => clanId.ToString()).ToList();
                    foreach (var clan in clans.Values)
                    {
                        if (clan.war != null && !string.IsNullOrEmpty(clan.war.target))
                        {
                            allClanIds.Add(clan.war.target);
                        }
                    }
                    _clanModel.instance.loadClanInfo(allClanIds.Distinct().ToList());
                    // Removing before adding keeps at most one loadClanList handler attached when
                    // this method is called repeatedly.
                    _clanModel.instance.onClanInfoReceived -= loadClanList;
                    _clanModel.instance.onClanInfoReceived += loadClanList;
                }
            }
        }

        /// <summary>
        /// Detaches itself first, so it runs once per request. It walks the division order, gives
        /// clan i position i + 1, and stops at the first id with no entry in clans. The ladder can
        /// therefore be shorter than _clanCount.
        /// </summary>
        void loadClanList()
        {
            _clanModel.instance.onClanInfoReceived -= loadClanList;
            List<Data.GameObjects.Clan.GOClanMeta> ladderList = new List<Data.GameObjects.Clan.GOClanMeta>();
            var clans = divisionMessage.divisions[myDivisionId].clans;
            var myClanData = clans[_playerState.instance.state.clan.id];
            for (int i = 0; i < _clanCount; i++)
            {
                var clanId = divisionMessage.divisions[myDivisionId].order[i];
                if (!clans.ContainsKey(clanId.ToString()))
                {
                    _log.Log(LogTag, "Order and clanList asyc");
                    break;
                }
                var currentClan = clans[clanId.ToString()];
                var clanMeta = _playerState.instance.state.clans_info[clanId.ToString()];
                Data.GameObjects.Clan.GOClanMeta newClan = new Data.GameObjects.Clan.GOClanMeta(clanMeta)
                {
                    id = clanId,
                    position = i + 1,
                    stash = currentClan.stash,
                    score = currentClan.score,
                    war = currentClan.war,
                    cooldowns = currentClan.cooldowns,
                };
                
                if (currentClan.id == myClanData.id)
                {
                    newClan.isPlayerClan = true;
                }
                ClanWarState warState;
                long currentCooldown;
                getClanWarState(currentClan, myClanData, out warState, out currentCooldown);                

                newClan.clanWarState = warState;
                newClan.curentCooldown = currentCooldown;
                // A target of "0" is treated like no target, and a target missing from clans_info
                // gets the name unknow.
                if (currentClan.war != null && !string.IsNullOrEmpty(currentClan.war.target) && currentClan.war.target != "0")
                {
                    currentClan.war.targetName = _playerState.instance.state.clans_info.ContainsKey(currentClan.war.target) ? _playerState.instance.state.clans_info[currentClan.war.target].name : "unknow";
                }

                ladderList.Add(newClan);
            }
            if (onClanInfoLeagueReceived != null)
                onClanInfoLeagueReceived(ladderList);
        }

        /// <summary>
        /// Rebuilds only when no list exists yet or strongUpdateLeague is set. The list starts at
        /// the league after the default league and follows next links. When meta.leagues is
        /// present, leagues up to and including current_max_league stay active and take their
        /// division count from it; later leagues are inactive and get an estimated clan count.
        /// </summary>
        public void calculateLeagueOrder(bool strongUpdateLeague = false)
        {
            if (leagueOrder == null || strongUpdateLeague)
            {
                leagueOrder = new List<LeagueRibbonInfo>();
                var currentDivision = ClanGOHelper.playerClanData.league.leagues[ClanGOHelper.playerClanData.league.@default];
                var nextDivisionId = currentDivision.next;
                bool isAchivedLeague = true; //показывает, достижима ли лига.
                int leagueIndex = 0;
                if (ClanGOHelper.playerClanData.league.@default == divisionMessage.meta.current_max_league)
                {
                    isAchivedLeague = false;
                }
                while (!string.IsNullOrEmpty(nextDivisionId))
                {
                    var newRibbon = new LeagueRibbonInfo()
                    {
                        id = nextDivisionId,
                        isActive = isAchivedLeague,
                        ind = leagueIndex,
                        divisionCount = 0,
                        clansInDivision = ClanGOHelper.playerClanData.league.size,
                        color = ClanGOHelper.playerClanData.league.leagues[nextDivisionId].color,
                        imgName = ClanGOHelper.playerClanData.league.leagues[nextDivisionId].img,
                        clansInMaxLeague = divisionMessage.meta.current_max_league_count,
                    };
                    if (divisionMessage.meta.leagues != null)
                    {
                        
                        if (divisionMessage.meta.leagues.ContainsKey(nextDivisionId) && isAchivedLeague)
                        {
                            newRibbon.divisionCount = (int)(divisionMessage.meta.leagues[nextDivisionId]);
                        }
                        
                        if (!isAchivedLeague) //расчет кол-ва кланов
                        {
                            var clansInLeague = ClanGOHelper.playerClanData.league.size;
                            // k is the player's league promotion value, or the league-wide one
                            // when that is -1 or null.
                            int? k = ClanGOHelper.playerClanData.league.leagues[myLeague].promotion;
                            if (k == -1 || k == null) k = ClanGOHelper.playerClanData.league.promotion;
                            // For size 10 and k 2: ceil(10 / 4 - 1) = 2, and 2 * 10 + 1 = 21,
                            // which beats ceil(10 / 2) = 5. For k 5 the first term is 0 * 10 + 1 =
                            // 1, so the result is 5.
                            newRibbon.clansInDivision = (int)Math.Max(Math.Ceiling((clansInLeague / (2 * (double?)k)).Value - 1) * clansInLeague + 1, Math.Ceiling(clansInLeague / 2.0));
                        }

                        if (nextDivisionId == divisionMessage.meta.current_max_league)
                        {

                            isAchivedLeague = false;
                        }
                    }
                    leagueOrder.Add(newRibbon);
                    currentDivision = ClanGOHelper.playerClanData.league.leagues[nextDivisionId];
                    nextDivisionId = currentDivision.next;
                    leagueIndex++;
                    // Caps the walk at 100 ribbons, so a cycle of next links cannot loop forever.
                    if (leagueIndex == 100) break;
                }
            }
        }

        /// <summary>
        /// Falls back to the default league when the message names none. Every division message
        /// rebuilds leagueOrder here, because of calculateLeagueOrder(true). Promotion and demotion
        /// start from the league-wide values and may then be replaced by the values of the player's
        /// league entry.
        /// </summary>
        void cashMyLeagueParameters()
        {
            _myleague = string.IsNullOrEmpty(divisionMessage.meta.league) ? ClanGOHelper.playerClanData.league.@default : divisionMessage.meta.league;
            myDivisionId = divisionMessage.meta.division;
            calculateLeagueOrder(true);
            _demotion = ClanGOHelper.playerClanData.league.demotion;
            _promotion = ClanGOHelper.playerClanData.league.promotion;
            if (ClanGOHelper.playerClanData.league.leagues.ContainsKey(myLeague))
            {
                var myDivision = ClanGOHelper.playerClanData.league.leagues[myLeague];
                if (myDivision.demotion != -1 || myDivision.demotion == null)
                {
                    _demotion = myDivision.demotion;
                }
                if (myDivision.promotion != -1 || myDivision.promotion == null)
                {
                    _promotion = myDivision.promotion;
                }
            }
        }

        /// <summary>
        /// A change is reported only when the saved entry belongs to the current clan, and
        /// lastLeague then holds the previous league. The saved entry is rewritten whenever the
        /// league or clan differs or nothing was saved. A later call in the same league therefore
        /// reports 0.
        /// </summary>
        void checkLastLeagueInfo()
        {
            var currentClanId = _playerState.instance.state.clan.id;
            var lastSavedLeague = _gameModel.instance.remoteLoad<RemoteLeagueStorage>(LastLeagueRemoteKey);
            
            _changeLeague = 0;
            if (lastSavedLeague != null && !string.IsNullOrEmpty(lastSavedLeague.leagueId) && myLeague != lastSavedLeague.leagueId
                                                      && currentClanId == lastSavedLeague.clanId)
            {
                var currentInfo = leagueOrder.FirstOrDefault(x => x.id == myLeague);
                var lastInfo = leagueOrder.FirstOrDefault(x => x.id == lastSavedLeague.leagueId);

                if ((currentInfo?.ind ?? -1) < (lastInfo?.ind ?? -1))
                {
                    _changeLeague = -1;
                }
                else
                {
                    _changeLeague = 1;
                }
                lastLeague = lastSavedLeague.leagueId;
            }

            if (lastSavedLeague == null || myLeague != lastSavedLeague.leagueId || currentClanId != lastSavedLeague.clanId)
            {
                var savedLeague = new RemoteLeagueStorage()
                {
                    clanId = currentClanId,
                    leagueId = myLeague,
                };
                _gameModel.instance.remoteSave(LastLeagueRemoteKey, savedLeague);
            }
            
        }


                
        /// <summary>
        /// Checks run in priority order and the first match wins. First, a clan already at war.
        /// Next, our own clan: defend-protected, birth-protected or plain. For other clans: no
        /// start-war rights, our clan at war, our attack cooldown, their defend protection, their
        /// birth protection, then available. A missing cooldown counts as 0, meaning none.
        /// curentCooldown is the expiry timestamp of the cooldown that decided the state, otherwise
        /// 0.
        /// </summary>
        void getClanWarState(LeagueClan otherClan, LeagueClan myClan, out ClanWarState warState, out long curentCooldown)
        {
            curentCooldown = 0;
            warState = ClanWarState.available_in_cooldown;
            var protectedAfterDefend = otherClan.cooldowns.ContainsKey("war_defend") ? otherClan.cooldowns["war_defend"].expired_at : 0;
            var protectedAfterBorn = otherClan.cooldowns.ContainsKey("war_born") ? otherClan.cooldowns["war_born"].expired_at : 0;

            var protectedAfterAttack = myClan.cooldowns.ContainsKey("war_attack") ? myClan.cooldowns["war_attack"].expired_at : 0;

            if (otherClan.war != null && !string.IsNullOrEmpty(otherClan.war.target))
            {
                warState = ClanWarState.clan_in_war;
            }
            else if (otherClan.id == myClan.id)
            {
                // Cooldowns are Unix timestamps checked against server time, and one counts only
                // while its expiry is still ahead.
                if ((protectedAfterDefend > 0) && Common.Utils.unixTimeStampToDateTime(protectedAfterDefend) > _serverTime.now)
                {
                    warState = ClanWarState.protected_defend;
                    curentCooldown = protectedAfterDefend;
                }
                else if ((protectedAfterBorn > 0) && Common.Utils.unixTimeStampToDateTime(protectedAfterBorn) > _serverTime.now)
                {
                    warState = ClanWarState.protected_born;
                    curentCooldown = protectedAfterBorn;
                }
                else
                {
                    warState = ClanWarState.player_clan;
                }
            }
            else if (!ClanGOHelper.PlayerRights.canStartWar)
            {
                warState = ClanWarState.available_not_leader;
            }
            else if (myClan.war != null && !string.IsNullOrEmpty(myClan.war.target))
            {
                warState = ClanWarState.available_in_war;
            }
            else if (protectedAfterAttack > 0 && Common.Utils.unixTimeStampToDateTime(protectedAfterAttack) > _serverTime.now)
            {
                warState = ClanWarState.available_in_cooldown;
                curentCooldown = protectedAfterAttack; 
            }
            else if ((protectedAfterDefend > 0) && Common.Utils.unixTimeStampToDateTime(protectedAfterDefend) > _serverTime.now)
            {
                warState = ClanWarState.protected_defend;
                curentCooldown = protectedAfterDefend;
            }
            else if ((protectedAfterBorn > 0) && Common.Utils.unixTimeStampToDateTime(protectedAfterBorn) > _serverTime.now)
            {
                warState = ClanWarState.protected_born;
                curentCooldown = protectedAfterBorn;
            }
            else
            {
                warState = ClanWarState.available;
            }
        }
    }
}
