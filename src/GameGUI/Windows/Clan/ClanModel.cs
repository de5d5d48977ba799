/*
 * Serves as the client-side model behind the clan window. Its request methods turn UI actions into
 * server messages, and the results come back later through methods marked with UserStateHandler or
 * ServerMessageHandler. Those handlers mostly just raise the matching event, while the data itself
 * is read from the shared player state. The helper methods build the lists a view shows (members,
 * requests, candidates) by joining entries of the player's clan state with cached user info, and
 * they leave out users whose info has not been loaded. The country and emblem catalogues are
 * created on first access, and a small initializer at the end registers the clan stash model with
 * the IoC container.
 */
using Common;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Data.Server.Clan;
using Game;
using Game.Clan.ClanWar;
using GameGUI.Windows.HeroCollection;
using Platform;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using static ClanImages;

namespace GameGUI.Windows.Clan
{
    /// <summary>
    /// Модель окну клана
    /// </summary>
    public class ClanModel : ServerModel, IClanModel
    {
        private const string LogTag = "ClanModel";
        /// <summary>
        /// Fallback region returned by getUserCountry when the game controller's country is not one
        /// of the known clan countries.
        /// </summary>
        private const string DefaultCountry = "WW";

        #region Зависимости
        
        private ILog _log;
        private IPlayerState _playerState;
        private IEventDispatcher _eventDispatcher;
        private readonly IPlatformStuff _platform;

        /// <summary>
        /// These dependencies are not passed to the constructor; each is reached through its
        /// instance property at the point of use.
        /// </summary>
        private readonly LazyInjection<IClanWarModel> _clanWarModel = new LazyInjection<IClanWarModel>();
        private readonly LazyInjection<IGameController> _gameController = new LazyInjection<IGameController>();
        private readonly LazyInjection<IHeroCollectionModel> _heroCollectionModel = new LazyInjection<IHeroCollectionModel>();

        #endregion Зависимости

        /// <summary>
        /// Catalogue caches, filled on the first read of clanCountries or clanImages and reused
        /// after that.
        /// </summary>
        private ClanCountries _countries;
        private ClanImages _clanImages;

        private GOClanMeta _myClan;
        /// <summary>
        /// Set to true by the clan_data handler; nothing in this class sets it back to false.
        /// </summary>
        private bool _isDataReceived = false;

        #region Публичные свойства

        /// <summary>
        /// Событие на получение клан ладдера
        /// </summary>
        public event Action<List<GOClanMeta>> onClanLadderReceived;
        /// <summary>
        /// Событие получения информации о странице клана
        /// </summary>
        public event Action<GOExtraClanInfo> onClanProfileReceived;
        /// <summary>
        /// Событие получения информации о клэнах
        /// </summary>
        public event Action onClanInfoReceived;
        /// <summary>
        /// Событие отказа изменения клана
        /// </summary>
        public event Action<string> onClanChangeFailed;
        /// <summary>
        /// Событие обновления данных о клане игрока
        /// </summary>
        public event Action<GOClan> onPlayerClanUpdate;
        /// <summary>
        /// Событие обновления информации о пользователях
        /// </summary>
        public event Action onUsersInfoLoad;
        /// <summary>
        /// Событие обновления лога изменения клана
        /// </summary>
        public event Action<string> onClanRequestLogUpdate;
        /// <summary>
        /// Событие обновления состава клана
        /// </summary>
        public event Action onClanMemebersUpdate;
        /// <summary>
        /// Событие обновления заявок клана
        /// </summary>
        public event Action onClanRequestUpdate;
        /// <summary>
        /// Событие обновления кандидатов в клан
        /// </summary>
        public event Action onClanCandidatesUpdate;
        /// <summary>
        /// Событие обновления приглашений в клан
        /// </summary>
        public event Action onClanInvitesUpdate;
        /// <summary>
        /// Событие обновления приглашений игрока
        /// </summary>
        public event Action onInviteUpdate;
        /// <summary>
        /// Событие приглашения игрока
        /// </summary>
        public event Action<string> onInviteCandidate;
        ///<summary>
        ///Событие завершения загрузки данных клана
        /// </summary>
        public event Action onClanGetDataComplete;
        /// <summary>
        /// Событие уничтожения клана
        /// </summary>
        public event Action onClanDestroed;

        /// <summary>
        /// Список стран
        /// </summary>
        public List<string> clanCountries { get { return (_countries == null ? _countries = IoCUtility.instantiateWithDependencies<ClanCountries>(TheGame.ioc) : _countries).countries; } }
        /// <summary>
        /// Список цветов для эмблемы
        /// </summary>
        public List<ColourTemplate> clanImgColours { get { return clanImages.colours; } }
        /// <summary>
        /// Список эмблем
        /// </summary>
        public List<ImageTemplate> clanEmblems { get { return clanImages.emblems; } }
        /// <summary>
        /// Список задних фонов
        /// </summary>
        public List<ImageTemplate> clanBackgrounds { get { return clanImages.backgrounds; } }
        /// <summary>
        /// Данные по клану загружены
        /// </summary>
        public bool isDataReceived { get { return _isDataReceived; } }

        #endregion Публичные свойства

        /// <summary>
        /// Stores the injected services; the clan war, game controller and hero collection models
        /// are resolved lazily instead.
        /// </summary>
        public ClanModel(ILog log, IServer server, IPlayerState playerState, IEventDispatcher eventDispatcher, IPlatformStuff platform)
            : base(log, server, true)
        {
            _log = log;
            _playerState = playerState;
            _eventDispatcher = eventDispatcher;
            _platform = platform;
        }

        #region Публичные методы (Client -> Server)

        public void clanCreate(ClanCreateParams parameters)
        {
            // A name rejected by the profanity filter for the current locale sends nothing to the
            // server; listeners get the localization key of the error message instead.
            var filter = ProfanityFilter.Instance(_platform.getCurrentLocale());
            if (!filter.IsFine(parameters.name))
                onClanChangeFailed("dialog/message/description/bad_words_found");
            else
                sendMessage(new SMClanCreate(parameters));
        }

        public void clanEdit(ClanCreateParams parameters)
        {
            // Uses the same profanity check as clanCreate, but a name that passes is sent as an
            // edit of the existing clan.
            var filter = ProfanityFilter.Instance(_platform.getCurrentLocale());
            if (!filter.IsFine(parameters.name))
                onClanChangeFailed("dialog/message/description/bad_words_found");
            else
            sendMessage(new SMClanEdit(parameters));
        }

        public void clanJoin(string clan_id)
        {
            sendMessage(new SMClanJoin(clan_id));
        }

        public void clanDestroy()
        {
            // The reply goes to onClanDestroyMessage, so onClanDestroed is raised only after the
            // server answers without an error.
            sendMessage(new SMClanDestroy(), onClanDestroyMessage);
        }

        public void clansSearch(int rating, int size, string region, int page, string name, int available)
        {
            sendMessage(new SMClanSearch(rating, size, region, page, name, available));
        }

        public void getClanProfile(string clan_id)
        {
            sendMessage(new SMGetClanProfile(clan_id));
        }

        public void changeClanLead(string user_id)
        {
            sendMessage(new SMClanChangeLead(user_id));
        }

        public void changeRank(string user_id, bool isUp)
        {
            // The direction flag picks between the promote message and the demote message for the
            // same user.
            if (isUp)
                sendMessage(new SMClanPromote(user_id));
            else
                sendMessage(new SMClanReduce(user_id));
        }

        public void inviteUser(string user_id)
        {
            // The reply callback passes on the user id given here, so listeners can tell which
            // candidate the reply is for; the callback does not look at the answer.
            sendMessage(new SMClanInviteUser(user_id), (ServerAnswer answer) =>
            {
                if (onInviteCandidate != null)
                    onInviteCandidate(user_id);
            });
        }

        public void leaveClan(string user_id)
        {
            // One entry point covers both cases: passing the player's own id leaves the clan, and
            // any other id kicks that member.
            if (user_id == _playerState.id)
                sendMessage(new SMClanLeave());
            else
                sendMessage(new SMClanKick(user_id));
        }

        public void loadUserInfo(List<string> user_id)
        {
            sendMessage(new SMLoadUserInfo(user_id));
        }

        public void loadClanInfo(List<string> clan_ids)
        {
            sendMessage(new SMLoadClanInfo(clan_ids));
        }

        public void applyRequest(string request_id)
        {
            sendMessage(new SMClanApplyRequest(request_id));
        }

        public void rejectRequest(string request_id)
        {
            sendMessage(new SMClanRejectRequest(request_id));
        }

        public void loadClanCandidates()
        {
            sendMessage(new SMGetClanCandidates());
        }

        public void applyInvite(string clan_id)
        {
            sendMessage(new SMClanApplyInvite(clan_id));
        }

        public void rejectInvite(string clan_id)
        {
            sendMessage(new SMClanRejectInvite(clan_id));
        }

        #endregion Публичные методы (Client -> Server)

        #region Server -> Client

        /// <summary>
        /// The payload is not read; listeners get the clan object already merged into the player
        /// state. Then the dispatcher is told at once whether the player is now in a clan.
        /// </summary>
        [UserStateHandler("clan.info")]
        public void clanUpdate(Dictionary<string, object> serverEvent)
        {
            if (onPlayerClanUpdate != null)
                onPlayerClanUpdate(_playerState.state.clan);

            _eventDispatcher.executeEventImmediately("person_status_chan_change", ClanGOHelper.isPlayerInClan);
        }

        [UserStateHandler("clan.members")]
        public void clanMemberUpdate(Dictionary<string, object> serverEvent)
        {
            if (onClanMemebersUpdate != null)
                onClanMemebersUpdate();

            // A members payload that is present but empty is treated as the clan no longer
            // existing, and this is raised after the members update event. A null payload does not
            // count as destroyed.
            if (serverEvent != null && serverEvent.Count == 0)
            {
                if (onClanDestroed != null)
                    onClanDestroed();
            }
        }

        [UserStateHandler("clan.requests")]
        public void clanRequestUpdate(Dictionary<string, object> serverEvent)
        {
            if (onClanRequestUpdate != null)
                onClanRequestUpdate();
        }

        [UserStateHandler("clan")]
        public void clanCandidatesUpdate(Dictionary<string, object> serverEvent)
        {
            // The generic "clan" update reacts only when the payload holds an invites_log list.
            // Other clan changes pass through this method without raising anything.
            var clanLog = ObjectUtils.firstByPath<List<object>>(serverEvent, "invites_log", true);

            if (clanLog != null)
                clanCandidatesUpdateImpl(clanLog);
        }

        private void clanCandidatesUpdateImpl(List<object> serverEvent)
        {
            if (onClanInvitesUpdate != null)
                onClanInvitesUpdate();
        }

        [UserStateHandler("clan.invites")]
        public void invitesFromClanUpdate(Dictionary<string, object> serverEvent)
        {
            if (onInviteUpdate != null)
                onInviteUpdate();
        }

        [UserStateHandler("clan_data")]
        public void clanDataReceived(Dictionary<string, object> serverEvent)
        {
            // Marks the clan data as loaded before raising the completion event, so listeners that
            // check isDataReceived see true.
            _isDataReceived = true;
            if (onClanGetDataComplete != null)
                onClanGetDataComplete();
        }

        [UserStateHandler("clan_canditates")]
        public void clanInvitesUpdate(Dictionary<string, object> serverEvent)
        {
            // Updates under the "clan_canditates" key raise the candidates event.
            if (onClanCandidatesUpdate != null)
                onClanCandidatesUpdate();
        }

        [UserStateHandler("clan.join_request_history")]
        public void clanRequestLogUpdate(Dictionary<string, object> serverEvent)
        {
            // Raises one event for each changed entry, passing the key after
            // MergeObject.getFieldName has processed it; an empty payload raises nothing.
            foreach (var item in serverEvent)
            {
                if (onClanRequestLogUpdate != null)
                    onClanRequestLogUpdate(MergeObject.getFieldName(item.Key));
            }
        }

        [UserStateHandler("users_info")]
        public void clanUsersUpdate(Dictionary<string, object> users)
        {
            // A null or empty users payload is ignored. Otherwise local listeners are notified and
            // the same dictionary goes to the global dispatcher as a profile change.
            if (users != null && users.Any())
            {
                if (onUsersInfoLoad != null)
                    onUsersInfoLoad();

                _eventDispatcher.executeEventImmediately("user_profile_change", users);
            }
        }

        [UserStateHandler("clans_info")]
        public void clanInfoUpdate(Dictionary<string, object> clans)
        {
            if (clans != null && clans.Any())
            {
                if (onClanInfoReceived != null)
                    onClanInfoReceived();
            }
        }

        [ServerMessageHandler("clan_create")]
        public void clanCreate(Dictionary<string, object> serverEvent)
        {
            // The result is read from service_clan.result in the user part of the reply; if it is
            // missing, an error is logged and nothing is raised.
            var root = ObjectUtils.firstByPath<object>(ServerMessageUtility.getUserFromEvent(serverEvent), "service_clan.result", true) as Dictionary<string, object>;
            if (root == null)
            {
                _log.LogError(LogTag, "create clan result empty");
                return;
            }

            // Only status "error" is reported, with the server's message forwarded to
            // onClanChangeFailed. A successful create raises nothing here and relies on the clan
            // state handlers.
            var isError = root["status"] != null && root["status"].ToString() == "error";

            string error = string.Empty;

            if (isError)
            {
                error = root["message"].ToString();
                onClanChangeFailed(error);
            }
        }

        private void onClanDestroyMessage(ServerAnswer answer)
        {
            if (answer != null && !answer.error)
            {
                if (onClanDestroed != null)
                    onClanDestroed();
            }
        }

        [ServerMessageHandler("clan_search")]
        public void mergeClanMeta(Dictionary<string, object> serverEvent)
        {
            // The ladder is built only when someone is subscribed to it. The search reply holds
            // clan ids, and each one is looked up in clans_info, so those clans must already be
            // merged into the player state.
            if (onClanLadderReceived != null)
            {
                var clans = ObjectUtils.firstByPath(ServerMessageUtility.getUserFromEvent(serverEvent), "clan.search", true) as List<object>;
                if (clans == null)
                {
                    _log.LogError(LogTag, "empty clans ladder");
                    return;
                }

                List<GOClanMeta> meta = new List<GOClanMeta>();
                for (int i = 0; i < clans.Count; i++)
                {
                    meta.Add(new GOClanMeta(_playerState.state.clans_info[clans[i] as string]));
                }

                //calculate join access
                for (int i = 0; i < meta.Count; i++)
                {
                    var m = meta[i];

                    // This depends only on the player and not on the clan, so it is the same for
                    // every entry. With no clan state, or when already in a clan, every entry
                    // becomes onclan.
                    bool canJoin = _playerState.state.clan != null && !ClanGOHelper.isPlayerInClan;

                    if (canJoin)
                    {
                        m.joinState = JoinReason.canjoin;
                        if (_playerState.state.clan.join_request_history.Any())
                        {
                            var history = _playerState.state.clan.join_request_history;

                            // Join history affects only private clans: a rejected request shows as
                            // reject, and any other status shows as requested.
                            if (history.ContainsKey((m.id.ToString())) && m.type == Data.GameObjects.Clan.ClanType.tprivate)
                            {
                                RequestLogInfo log = history[m.id.ToString()];
                                m.joinState = log.status == RequestStatus.reject ? JoinReason.reject : JoinReason.requested;
                            }
                        }

                        // Example: min_power 500 against a collection weight of 300 gives
                        // powerfailed. If min_rating 1000 is also above a rating of 800, the
                        // result becomes ratingpowerfailed; a failed rating alone gives
                        // ratingfailed.
                        if (m.joinState != JoinReason.cooldown)
                        {
                            if (m.min_power > _heroCollectionModel.instance.collectionWeight)
                                m.joinState = JoinReason.powerfailed;

                            if (m.min_rating > _playerState.state.rating.player)
                            {
                                if (m.joinState == JoinReason.powerfailed)
                                    m.joinState = JoinReason.ratingpowerfailed;
                                else
                                    m.joinState = JoinReason.ratingfailed;
                            }

                            // Checked last, so a clan at war shows clanInWar no matter what the
                            // power and rating checks gave.
                            if (m.clanInfo_on_war)
                                m.joinState = JoinReason.clanInWar;
                        }
                    }
                    else
                        m.joinState = JoinReason.onclan;
                }

                onClanLadderReceived(meta);
            }
        }

        [UserStateHandler("clan_profile")]
        public void clanProfileUpdate(Dictionary<string, object> serverEvent)
        {
            // Only the first entry of the payload is used, and its value is converted into the
            // extended profile that listeners receive.
            var info = serverEvent.FirstOrDefault();

            var clanInfo = MergeObjectUtility.asObject<GOExtraClanInfo>(info.Value as Dictionary<string, object>);

            if (onClanProfileReceived != null)
                onClanProfileReceived(clanInfo);
        }

        #endregion Server -> Client

        #region Дополнительная информация

        public void loadRequestsInfo()
        {
            // This reads the player's clan state directly, so that state must exist before the
            // call.
            var req = _playerState.state.clan.requests;
            var log = _playerState.state.clan.invites_log;

            var users = new List<string>();
            
            if(req != null)
                users = req.Values.Select(x => x.userId).Distinct().ToList();
            if (log != null)
                users.AddRange(log.Select(x => x.user_id).Distinct().ToList());

            // Passing the event here hands over whatever subscribers it has at the moment of the
            // call, so anyone who subscribes later is not called for this load.
            TheGame.ioc.getClass<IUsersLibrary>().getUsers(users.Distinct().ToArray(), onUsersInfoLoad);
        }
        
        public void loadCandidatesInfo()
        {
            var users = _playerState.state.clan.candidates;
            
            if (users != null)
                TheGame.ioc.getClass<IUsersLibrary>().getUsers(users.Distinct().ToArray(), onUsersInfoLoad);
        }

        public List<GOClanMember> getMyClanMembers()
        {
            return loadMembers(_playerState.state.clan.members);
        }

        public List<GOClanMember> getClanMembers(Dictionary<string, GOClanMemberInfo> clanMembers)
        {
            return loadMembers(clanMembers);
        }

        public List<GOClanRequest> getMyClanRequests()
        {
            var goLog = new List<GOClanRequest>();

            // Only join requests are listed. The dictionary key is copied into the request's id so
            // the view can answer the request with applyRequest or rejectRequest.
            foreach (var req in _playerState.state.clan.requests.Where(x => x.Value.type == RequestType.clan_join).Distinct())
            {
                req.Value.id = req.Key;
                var obj = new GOClanRequest()
                {
                    requestInfo = req.Value,
                    user = getClanUserInfo(req.Value.userId),
                };

                if (obj.user != null)
                    goLog.Add(obj);

                // Example: 20 members with a size setting of 20 locks the request, because
                // accepting it would go over the limit.
                obj.isLock = _playerState.state.clan.members.Count >= ClanGOHelper.playerClanData.settings.size;
            }

            // Sent invites are shown as requests too, identified by the user id. An invite with no
            // response yet (status none) is shown as requested.
            if (_playerState.state.clan.invites_log != null)
            foreach (var req in _playerState.state.clan.invites_log.Distinct())
            {
                var obj = new GOClanRequest()
                {
                    requestInfo = new GOClanRequestInfo()
                    {
                        id = req.user_id,
                        status = req.status == RequestStatus.none ? RequestStatus.requested : req.status
                    },
                    user = getClanUserInfo(req.user_id),
                };

                if (obj.user != null)
                    goLog.Add(obj);
            }

            // Sorts by the numeric order of the status enum, so entries with the same status stay
            // grouped.
            return goLog.OrderBy(x => x.requestInfo.status).ToList();
        }

        /// <summary>
        /// Candidates whose user info is not loaded yet are skipped; loadCandidatesInfo requests
        /// that info.
        /// </summary>
        public List<GOClanCandidates> getMyClanCandidates()
        {
            List<GOClanCandidates> goLog = new List<GOClanCandidates>();
            foreach (var req in _playerState.state.clan.candidates)
            {
                var obj = new GOClanCandidates()
                {
                    user = getClanUserInfo(req),
                };

                if(obj.user != null)
                    goLog.Add(obj);
            }

            return goLog;
        }

        /// <summary>
        /// Collects the clans whose invites have not been answered and makes sure their info is
        /// loaded. The view finds out it is ready through onClanInfoReceived.
        /// </summary>
        public void getMyInvites()
        {
            List<string> list = new List<string>();
            foreach (var item in _playerState.state.clan.invites)
            {
                if (item.Value.status == RequestStatus.none)
                    list.Add(item.Key);
            }

            loadEmptyClans(list);
        }

        public string getUserCountry()
        {
            // A member sees the clan's region. Anyone else gets the game controller's country if
            // it is a known clan country, and "WW" if not.
            if (ClanGOHelper.isPlayerInClan && _playerState.state.clan.info != null)
                return _playerState.state.clan.info.region;

            return clanCountries.Contains(_gameController.instance.userCountry) ? _gameController.instance.userCountry : DefaultCountry;
        }

        public InviteReason getInviteReason(string userId)
        {
            var users = _playerState.state.users_info;

            // The first check that matches wins. Example: a clanless user of level 3 with a level
            // 5 requirement, not invited, with the clan not full and no request history, gets
            // youngUser. A user missing from users_info, or already in a clan, gets none.
            if (users.ContainsKey(userId))
            {
                var user = users[userId];

                if (!string.IsNullOrEmpty(user.clan.name))
                    return InviteReason.none;
                else if (_playerState.state.clan.invites_log != null && _playerState.state.clan.invites_log.Any(x => x.user_id == userId))
                    return InviteReason.alreadyInvited;
                else if (ClanGOHelper.playerClanData.settings.size <= _playerState.state.clan.members.Count)
                    return InviteReason.clanFull;
                else if (_playerState.state.clan.join_request_history.ContainsKey(userId))
                    return InviteReason.alreadyInvited;
                else if (user.level < ClanGOHelper.playerClanData.settings.req_level_invite)
                    return InviteReason.youngUser;
                else if (ClanGOHelper.isClanInWar)
                    return InviteReason.clanInWar;
                else
                    return InviteReason.canInvite;
            }

            return InviteReason.none;
        }

        #endregion Дополнительная информация

        private ClanImgObj clanImages
        {
            get
            {
                // Builds the images catalogue on first use and returns its template object, which
                // holds the colours, emblems and backgrounds lists.
                return (_clanImages == null ? _clanImages = IoCUtility.instantiateWithDependencies<ClanImages>(TheGame.ioc) : _clanImages).clanImagesGO;
            }
        }

        /// <summary>
        /// Загрузка отсутствующих кланов
        /// </summary>
        /// <param name="clanList"></param>
        public void loadEmptyClans(List<string> clanList)
        {
            // With nothing to load, the event is raised at once so listeners do not wait for a
            // reply that will never come.
            if (clanList == null || !clanList.Any())
            {
                if (onClanInfoReceived != null)
                    onClanInfoReceived();

                return;
            }

            var list = new List<string>();

            foreach (var item in clanList)
            {
                // Only clans not already in clans_info are requested. If every clan is cached, the
                // event is raised at once; otherwise it is raised by the clans_info handler when
                // the data arrives.
                if (!_playerState.state.clans_info.ContainsKey(item))
                    list.Add(item);
            }

            if (list.Any())
                loadClanInfo(list);
            else
            {
                if (onClanInfoReceived != null)
                    onClanInfoReceived();
            }
        }

        private GOClanUserInfo getClanUserInfo(string userId)
        {
            // Returns null when the user's info has not been loaded, and every caller drops such
            // entries from its list.
            if (!_playerState.state.users_info.ContainsKey(userId))
                return null;

            var user = new GOClanUserInfo();
            user.userInfo = _playerState.state.users_info[userId];
            user.userId = userId;
            // The busy flag is set from the clan war model, so it is the same for every user built
            // while the clan is at war.
            user.userInfo.isBusy = _clanWarModel.instance.isClanInWar;

            return user;
        }

        /// <summary>
        /// A null dictionary gives an empty list. Members without loaded user info are left out,
        /// which keeps the sort below from meeting a null user.
        /// </summary>
        private List<GOClanMember> loadMembers(Dictionary<string, GOClanMemberInfo> clanMembers)
        {
            List<GOClanMember> members = new List<GOClanMember>();

            if(clanMembers != null)
                foreach (var member in clanMembers)
                {
                    var newMember = new GOClanMember()
                    {
                        memberInfo = member.Value,
                        user = getClanUserInfo(member.Key)
                    };

                    if (newMember.user != null)
                        members.Add(newMember);
                }

            // Sorts by rating with the highest first; members with equal ratings are ordered by
            // name.
            return members.OrderByDescending(x => x.user.userInfo.rating).ThenBy(x=> x.user.userInfo.name).ToList();
        }
    }

    public class ClanStashModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            // Maps IClanStashModel to ClanStashModel when the initializer runs.
            ioc.register<IClanStashModel, ClanStashModel>();
        }
    }
}
