using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Data.GameObjects;
using Platform.Storage;
using Common;
using Core;
using Game.Sequences;
using Game.Stat;
using Game.Quest;
using Game.Chat;
using Game.Requirements;
using Game.Mission;
using Game.Auxiliary;
using Data.Server.Game;
using Data.Server.Mission;
using Data.Server.Quest;
using Data.Settings;
using Server;
using Server.Auxiliary;
using Platform.Notifications;
using GameGUI.Windows.Clan;
using GameGUI.Windows.HeroTask;
using GameGUI.Notification;

namespace Game
{
    public class GameModel : ServerModel, IGameModel
    {
		private const string HeroesKeyPath = "heroes.by_id";
		private const string HeroesAddedKeyPath = "heroes.+by_id";
		private const string HeroesRemovedKeyPath = "heroes.-by_id";
		
		private IGOHeroFactory _goHeroFactory;
		private IHeroesLibrary _heroesLibrary;
        public const string CurrentMissionKey = "currentMission";
        private ISimpleLibrary<GOMissionTemplate> _missionLibrary;
        private IQuestLibrary _questLibrary;

        private const string LogTag = "GameModel";
		private const string ItemsAddedPath = "inventory";
		private const string ServerMessageParseError = "Bad answer from server!";

        private List<PlayerHero> _heroesWithStaminaBeforeUpdate = new List<PlayerHero>();
        private ILog _log;
        private IUserIdentification _userIdentification;
		private IJsonToDictionary _jsonToDictionary;
		private IClientWithUI _clientWithUI;
        private IEventDispatcher _onDataChanged;
        private IWritableStorage _storage;
		private ISimpleDiskStorage _simpleStorage;
		private ISmartFactory<IMissionModel> _missionModelFactory;
		private ITimer _timer;
		private IServerTime _serverTime;
		private IScheduler _scheduler;

		private IStatDataAggregator _statDataAggregator;
		private IStat _stat;

        private DisposableAction<string, int> _onInventoryChanged = new DisposableAction<string, int>();
		private DisposableAction<string, int> _onInventoryAdded = new DisposableAction<string, int>();

        private IEventDispatcher _eventDispatcher = null;
        private IChatModel _chatModel;
        private ILeagueModel _leagueModel;

		public GameModel(	ILog log,
							IJsonToDictionary jsonToDictionary,
							IEventDispatcher dispatcher,
							IServer server,
							IWritableStorage storage,
							IClientWithUI clientWithUI,
							ISimpleDiskStorage simpleStorage,
							ISmartFactory<IMissionModel> missionModelFactory,
							ISmartFactory<IEventDispatcher> eventDispatcherFactory,
							IServerTime serverTime,
							IGOHeroFactory goHeroFactory,
							IHeroesLibrary heroesLibrary,
							IQuestLibrary questLibrary,
							IUserIdentification userIdentification,
							ITimer timer,
							IScheduler scheduler,
							IChatModel chatModel,
							ILeagueModel leagueModel,
							ISimpleLibrary<GOMissionTemplate> missionLibrary,
							IStatDataAggregator statDataAggregator,
							IStat stat
			): base(log, server, true)
        {
            _log = log;
			_userIdentification = userIdentification;
            _jsonToDictionary = jsonToDictionary;
			_clientWithUI = clientWithUI;
			_storage = storage;
			_simpleStorage = simpleStorage;
			_missionModelFactory = missionModelFactory;
			_timer = timer;
			_serverTime = serverTime;
			_scheduler = scheduler;
			_chatModel = chatModel;
			_leagueModel = leagueModel;
			_eventDispatcher = dispatcher;
			_heroesLibrary = heroesLibrary;
			_goHeroFactory = goHeroFactory;
            _questLibrary = questLibrary;

            initQuests();

            _statDataAggregator = statDataAggregator;
            _stat = stat;

            _onDataChanged = (eventDispatcherFactory.create() as IEventDispatcher);
            _onDataChanged.logTag = LogTag;
			_eventDispatcher.addEventListener("XConnection.AuthenticationDone", onAuthenticationDone);
            
			stateChangeTrack(
				"rating"
				,ratingChanges, null
			);

            _missionLibrary = missionLibrary;
            initStat();
        }

	#region Team

		public event System.Action onTeamUpdate;

        public void updatePlayerTeam(List<string> team)
		{
			Server.sendMessage(new SMSetTeam(team));
		}
		
		public void heroesMerge(string receiver, List<string> heroes) 
		{
			Server.sendImportantMessage(new SMHeroesMerge(receiver, convertListToString(heroes)));
		}
		
		public void heroConsume(string receiver, string itemName, int itemNumber) 
		{
			Server.sendImportantMessage(new SMHeroConsumeItem(receiver, itemName, itemNumber));
		}

		[ServerMessageHandler("set_team")]						
        public void teamChangeHandler(Dictionary<string, object> message)
        {
            updateUsers(message);

			if (onTeamUpdate != null)
			{
				onTeamUpdate();
			}
        }

	#endregion Team

		#region Heroes

		private void findUpdateHeroes(Dictionary<string, object> userMessage)
		{
			List<string> heroesModifiedKeys = findHeroes(userMessage, HeroesKeyPath);
			List<string> heroesAddedKeys = findHeroes(userMessage, HeroesAddedKeyPath);
			List<string> heroesRemovedKeys = findHeroes(userMessage, HeroesRemovedKeyPath);

			updateGOPlayerHeroes(heroesModifiedKeys, heroesAddedKeys, heroesRemovedKeys);
		}

		private List<string> findHeroes(Dictionary<string, object> userMessage, string path)
		{
			var heroes = ObjectUtils.firstByPath<Dictionary<string, object>>(userMessage, path, false);
			List<string> ids = null;
			if (heroes != null) 
			{
				ids = heroes.Keys.ToList();
			}

			return ids;
		}

		private bool updateGOPlayerHeroes(List<string> heroesModifiedKeys, List<string> heroesAddedKeys, List<string> heroesRemovedKeys)
        {
            bool updated = false;

            if (heroesModifiedKeys != null && heroesModifiedKeys.Count > 0)
            {
				appendGOHero(heroesModifiedKeys);
                updated = true;
            }

			if (heroesAddedKeys != null && heroesAddedKeys.Count > 0)
			{
				appendGOHero(heroesAddedKeys);
				updated = true;
			}

            if (_heroesWithStaminaBeforeUpdate != null)
            {
                var countHeroesRecoveryAfterUpdate = getRecoveriedHeroesCount(player.heroes.by_id.Values.ToList());
                var countHeroesRecoveryBeforeUpdate = getRecoveriedHeroesCount(_heroesWithStaminaBeforeUpdate);
                _log.LogFormat(LogTag, "Heroes on recovery before update: {0}, after update: {1}", countHeroesRecoveryBeforeUpdate, countHeroesRecoveryAfterUpdate);

                if (countHeroesRecoveryAfterUpdate != countHeroesRecoveryBeforeUpdate)
                {
                    _eventDispatcher.executeEvent("heroes_recovery_changed", countHeroesRecoveryAfterUpdate);
                }
            }
            
            return updated;
        }

		private void appendGOHero(List<string> heroes)
		{
			if (heroes == null)
			{
				return;
			}

			for (int i = 0; i < heroes.Count; i++)
			{
				var heroKey = heroes[i];
				var hero = player.heroes.by_id[heroKey];
				var goHero = _goHeroFactory.getHero(hero.id, hero);
				goHero.GearLevel = hero.gear_level;
				hero.goHero = goHero;
			}
		}

        private int getRecoveriedHeroesCount(List<PlayerHero> heroes)
        {
            return heroes.FindAll(hero => (hero.status == GOHeroStatus.recovery)).Count;
        }

        private void saveHeroesStaminaBeforeUpdate()
        {
            if (player.heroes == null || player.heroes.by_id == null)
            {
                return;
            }

            if (_heroesWithStaminaBeforeUpdate != null)
            {
                _heroesWithStaminaBeforeUpdate.Clear();
            }
            else
            {
                _heroesWithStaminaBeforeUpdate = new List<PlayerHero>();
            }

            var heroesValues = player.heroes.by_id;
            foreach (var hero in heroesValues)
            {
                _heroesWithStaminaBeforeUpdate.Add(new PlayerHero() { id = hero.Value.id, stamina = hero.Value.stamina , stamina_timestamp = hero.Value.stamina_timestamp , status = hero.Value.status });
            }
        }

        #endregion

		#region Inventory
		
		public DisposableEvent<string, int> onInventoryChanged	{ get { return _onInventoryChanged; } }
		public DisposableEvent<string, int> onInventoryAdded  	{ get { return _onInventoryAdded;	} }


		[UserStateHandler(ItemsAddedPath + ".+by_id")]
		private void _onInventoryItemAdded(Dictionary<string, object> data)
		{
			foreach (var pair in data)
			{
				invokeOnInventoryItemAdded(pair.Key, (int)pair.Value);
			}
		}
		
		[UserStateHandler(ItemsAddedPath + ".-by_id")]
		private void _onInventoryItemRemoved(Dictionary<string, object> data)
		{
			foreach (var pair in data)
			{
				invokeOnInventoryItemRemoved(pair.Key, (int)pair.Value);
			}
		}
		
		[UserStateHandler(ItemsAddedPath + ".by_id")]
		private void _onInventoryItemUpdate(Dictionary<string, object> data)
		{
			foreach (var pair in data)
			{
				var command = MergeObject.getMergeCommand(pair.Key);
				var fieldName = MergeObject.getFieldName(pair.Key);
				
				if (command == MergeObject.MergeCommand.Add)
				{
					invokeOnInventoryItemAdded(fieldName, (int)pair.Value);
				}
				else if (command == MergeObject.MergeCommand.Remove)
				{
					invokeOnInventoryItemRemoved(fieldName, (int)pair.Value);
				}
			}
		}
		
		private void invokeOnInventoryItemAdded(string itemId, int count)
		{
			if (count < 0)
			{
				invokeOnInventoryItemRemoved(itemId, count);
				return;
			}

			_log.LogFormat(LogTag, "Item added: {0} count:{1}", itemId, count);
			
			_onInventoryChanged.Invoke(itemId, count);
			_onInventoryAdded.Invoke(itemId, count);
		}
		
		private void invokeOnInventoryItemRemoved(string itemId, int count)
		{
			_log.LogFormat(LogTag, "Item removed: {0} count:{1}", itemId, count);

			_onInventoryChanged.Invoke(itemId, count);
		}
		
		#endregion

	#region Mission

        public event Action<GOMission> onMissionStarted;
        public event Action<GOMission> onMissionEnded;
        public event Action<RecompenseHelper> onEncounterCompleted;
		public event Action<RecompenseHelper> onMissionActionRecompense;

        public Dictionary<string, GOMission> activeMissions
		{
		    get { return _player.missions.active; }
		}

		private Dictionary<string, IMissionModel> _activeMissionModels = new Dictionary<string, IMissionModel>();
		
		private void cleanMissions()
		{
			foreach (var model in _activeMissionModels)
			{
				model.Value.shutdown();
			}
			
			_activeMissionModels.Clear();
		}

		public void startMission(string missionId, string episodeId, Action onDone = null, Action<string> onError = null)
        {
			_clientWithUI.sendWithUIBlock(new SMMissionStart(missionId, episodeId), (command, message) =>
                                          {
                                               if (onDone != null)
                                               {
                                                   onDone();
                                               }
                                          }, onError, true);
        }
		
		public IMissionModel getMissionModel(string missionId)
		{
			if (!_activeMissionModels.ContainsKey(missionId))
			{
				return null;
			}
			
			return _activeMissionModels[missionId];
		}


		public List<IMissionModel> getSubmissionModels(string baseMissionId)
		{
			var result = new List<IMissionModel>();
			
			foreach(var missionPair in _activeMissionModels)
			{
				if (missionPair.Value.isSubmission(baseMissionId)) 
				{
					result.Add(missionPair.Value);
				}
			}
			
			return result;
		}

	#endregion Mission

		
		#region MissionFinish

		[ServerMessageHandler("level_rewards")]					
        public void encounterCompletionMessageHandler(Dictionary<string, object> message)
        {
			Dictionary<string, object> userMessage;
            updateUsers(message, out userMessage);

            if (onEncounterCompleted != null)
            {
                onEncounterCompleted(ServerMessageUtility.rewardFromUser(userMessage));
            }
        }

		[ServerMessageHandler("mission_action")]					
		public void missionActionHandler(Dictionary<string, object> message)
		{
			Dictionary<string, object> userMessage;
			updateUsers(message, out userMessage);

			if (onMissionActionRecompense != null)
			{
				var recompense = ServerMessageUtility.rewardFromUser(userMessage);

				if (recompense != null)
				{
					var recompenseInfo = RecompenseHelperInfo.getInfo(recompense);
					if (!recompenseInfo.isEmpty)
					{
						onMissionActionRecompense(recompense);
					}
				}
			}
		}
		
		#endregion MissionFinish

		#region Events

        private void onMissionsStartedHandler(List<GOMission> missions)
        {
            for (int i = 0; i < missions.Count; i++)
            {
                onMissionStartedHandler(missions[i]);
            }
        }

        private void onMissionsEndedHandler(List<GOMission> missions)
        {
            for (int i = 0; i < missions.Count; i++)
            {
                onMissionEndedHandler(missions[i]);
            }
        }

        private void onMissionStartedHandler(GOMission mission)
        {
			var model = _missionModelFactory.create() as IMissionModel;
			model.initModel(mission);

			if (!_activeMissionModels.ContainsKey(mission.id))
			{
				_activeMissionModels.Add(mission.id, model);
			}

            if (onMissionStarted != null)
            {
                onMissionStarted(mission);
            }
        }
        
        private void onMissionEndedHandler(GOMission mission)
        {
			_activeMissionModels.Remove(mission.id);

            if (onMissionEnded != null)
            {
                onMissionEnded(mission);
            }
        }
        #endregion Events

        #region PvP ships

        public event Action<string> onPvPShipRemove;

        [Core.InjectionProperty]
        public ISimpleLibrary<PvPShipsTemplate> pvpShipsLibrary { get; set; }

		private List<string> _pvpShipsBeforeUpdate = new List<string>();
        private void getPvPShipsBeforeUpdate()
        {
            _pvpShipsBeforeUpdate.Clear();

            foreach (var shipGroup in _player.pvp_ships)
            {
                foreach (var ship in shipGroup.Value.active)
                {
                    _pvpShipsBeforeUpdate.Add(ship.Value.shipId);
                }
            }
        }

        private void updatePvPShips()
        {
            var shipsAfterUpdate = new List<string>();
            foreach (var shipGroup in _player.pvp_ships)
            {
                foreach (var ship in shipGroup.Value.active)
                {
                    shipsAfterUpdate.Add(ship.Value.shipId);
                }
            }

            for (int i = 0; i < _pvpShipsBeforeUpdate.Count; i++)
            {
                if (!shipsAfterUpdate.Contains(_pvpShipsBeforeUpdate[i]))
                {
                    if (onPvPShipRemove != null)
                    {
                        onPvPShipRemove(_pvpShipsBeforeUpdate[i]);
                    }
                }
            }
        }

        #endregion

        #region Quests

        public event System.Action<string, string, string> onExecuteQuest; 

        private void initQuests()
        {
			_eventDispatcher.addEventListener("execute_all_quests", firstQuestCheck);
			onAfterStateChanged += onServerData;
        }

        private void shutdownQuests()
        {
			_eventDispatcher.removeEventListener("execute_all_quests", firstQuestCheck);
			onAfterStateChanged -= onServerData;
        }

        [ServerMessageHandler("quest_activate")]
        public void questActivate(Dictionary<string, object> message)
        {
			Dictionary<string, object> userMessage;
            updateUsers(message, out userMessage);

            var questActivatesData = ObjectUtils.firstByPath(userMessage, "quests.current", true) as Dictionary<string, object>;
            var activateQuest = new Dictionary<string, GOPlayerQuest>();
            foreach (var keyValue in questActivatesData)
            {
                var newQuest = new GOPlayerQuest();
                MergeObject.mergeObject(
                    newQuest,
                    keyValue.Value as Dictionary<string, object>,
					MergeObject.MergeCommand.Merge);
                activateQuest.Add(MergeObject.getFieldName(keyValue.Key), newQuest);
            }

            checkExecuteQuests(activateQuest, true);
        }

        [ServerMessageHandler("quest_complete")]
        public void questComplete(Dictionary<string, object> message)
        {
            Dictionary<string, object> userMessage;
            updateUsers(message, out userMessage);

            object completedQuestsData = ObjectUtils.firstByPath(userMessage, "+quests.completed", true);
			var completedQuests = new Dictionary<string, object>();

            if (completedQuestsData is string)
                completedQuests.Add(completedQuestsData as string, 1);
            if (completedQuestsData is Dictionary<string, object>)
                completedQuests = completedQuestsData as Dictionary<string, object>;

			foreach(var quest in completedQuests)
			{
				_eventDispatcher.executeEventImmediately("quest_complete", MergeObject.getFieldName(quest.Key));
                sendQuestChanges(MergeObject.getFieldName(quest.Key), "completed");
            }
        }

        [ServerMessageHandler("quest_cancel")]
        public void questCancel(Dictionary<string, object> message)
        {
            Dictionary<string, object> userMessage;
            updateUsers(message, out userMessage);

            object cancelledQuestsData = ObjectUtils.firstByPath(userMessage, "quests.-current", false);
			Dictionary<string, object> cancelledQuests = new Dictionary<string, object>();

            if (cancelledQuestsData is string)
            {
                cancelledQuests.Add(cancelledQuestsData as string, 1);
            }
            
			if (cancelledQuestsData is Dictionary<string, object>)
            {
                cancelledQuests = cancelledQuestsData as Dictionary<string, object>;
            }

			foreach(var quest in cancelledQuests)
			{
				_eventDispatcher.executeEventImmediately("quest_complete", MergeObject.getFieldName(quest.Key));
                sendQuestChanges(MergeObject.getFieldName(quest.Key), "completed");
            }
        }

        public void questNodeComplete(string questId, string nodeId, bool blockInput)
        {
            if (blockInput)
            {
                _clientWithUI.sendWithUIBlock(
                    new SMQuestNodeComplete(questId, nodeId),
                    (command, message) => { },
                    (error) => { _log.LogError(LogTag, error); },
                    false);
            }
            else
            {
                Server.sendMessage(new SMQuestNodeComplete(questId, nodeId));
            }
        }

        private void onServerData(Dictionary<string, object> serverEvent)
        {
            if (serverEvent["name"] as string == "game_start")
                return;

            var userMessage = ServerMessageUtility.getUserFromEvent(serverEvent);
            questSync(userMessage);
        }

		private void firstQuestCheck(object questData)
		{
			_eventDispatcher.removeEventListener("execute_all_quests", firstQuestCheck);
			checkExecuteQuests(player.quests.current, false);
		}

        private void questSync(Dictionary<string, object> userMessage)
        {
            var questCurrentData = ObjectUtils.firstByPath(userMessage, "quests.current", true) as Dictionary<string, object>;
            if (questCurrentData == null)
            {
                return;
            }

            var quests = new Dictionary<string, GOPlayerQuest>();
            foreach (var data in questCurrentData)
            {
                var curentQuestData = data.Value as Dictionary<string, object>;
                if (curentQuestData == null) continue;

                var newQuest = new GOPlayerQuest();
                MergeObject.mergeObject(newQuest, curentQuestData, MergeObject.MergeCommand.Merge);
                quests.Add(MergeObject.getFieldName(data.Key), newQuest);
            }
            checkExecuteQuests(quests, true);
        }

        private void checkExecuteQuests(Dictionary<string, GOPlayerQuest> quests, bool sendStat = false)
        {
            foreach (var data in quests)
            {
			    if (data.Value.nodes != null)
                {
                    foreach (var node in data.Value.nodes)
                    {
                        if (node.Value.status == QuestNodeStatus.active || node.Value.status == QuestNodeStatus.finished)
                        {
                            if (onExecuteQuest != null && !string.IsNullOrEmpty(node.Value.needs_client_actions))
                                onExecuteQuest(data.Key, node.Key, node.Value.needs_client_actions);
                        }
                    }
                }

				if (data.Value.status == QuestStatus.active)
				{
					_eventDispatcher.executeEventImmediately("quest_available", data.Key);
					if (sendStat)
                    {
                        sendQuestChanges(MergeObject.getFieldName(data.Key), "started");
                    }
				}
				else if (data.Value.status == QuestStatus.finished)
				{
					_eventDispatcher.executeEventImmediately("quest_finished", data.Key);
				}
			}
		}
		
		private void questAvailable(IRequirementsObject requirementsObj)
		{
			var quest = requirementsObj as QuestTemplate;
			if(!player.quests.completed.ContainsKey(quest.id) && !player.quests.current.ContainsKey(quest.id))
			{
    			Server.sendImportantMessage(new SMQuestAvailable(quest.id));
			}
		}

        private void sendQuestChanges(string questId, string questStatus)
        {
            var statEvent = new StatEvent(StatEventType.global_quest_changes, new List<EventField>());
            statEvent.customFields.Add(new EventField("quest_type", EventFieldType.gd, _questLibrary.getQuest(questId).getQuestType()));
            statEvent.customFields.Add(new EventField("quest_id", EventFieldType.gd32, questId));
            statEvent.customFields.Add(new EventField("quest_status", EventFieldType.gd, questStatus));
            _stat.sendEvent(statEvent, StatFieldsName.FieldGroups.Global);
        }
        #endregion

        #region Stat

        private INotificationCenter __notificationCenter = null;
        private INotificationCenter _notificationCenter
        {
            get
            {
                if (__notificationCenter == null)
                {
                    __notificationCenter = TheGame.ioc.getClass<INotificationCenter>(false);
                }
                return __notificationCenter;
            }
        }

        private void initStat()
        {
            _eventDispatcher.addEventListener("game_start_received", gameStarted);

            sendNotifications("push_clicked");

            if(_notificationCenter != null)
            {
                _notificationCenter.onNotificationTapped -= showNotification;
                _notificationCenter.onNotificationTapped += showNotification;
            }

            #if UNITY_EDITOR
            string env = "Editor";
	    #elif UNITY_ANDROID
            string env = "Android";
            #else  //UNITY_IPHONE
            string env = "Iphone";
            #endif
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.environment,
                                                   EventFieldType.pd,
                                                   () => { return env; });

            #if UNITY_EDITOR
            string device = "PC";
            #else
            string device = SystemInfo.deviceModel;
            #endif
            string osVersion = SystemInfo.operatingSystem;
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.device,
                                                   EventFieldType.pd16,
                                                   () => { return device; });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.os_version,
                                                   EventFieldType.pd16,
                                                   () => { return osVersion; });

            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.uid,
                                                   EventFieldType.s,
                                                   () => { return Server.userId; });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.lvl,
                                                   EventFieldType.ui8,
                                                   () => { return player.level; });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.heroes,
                                                   EventFieldType.ui16,
                                                   () => { return player.heroes.by_id.Count; });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   "is_vip/ui16",
                                                   Application.genuineCheckAvailable ? (Application.genuine ? 1 : 0 ) : 0);

            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.power_total,
                                                   EventFieldType.ui32,
                                                   () =>
                                                   {
                                                       double power = 0.0;
                                                       var heroes = player.heroes.by_id;
                                                       foreach (var heroPair in heroes)
                                                       {
                                                           power += heroPair.Value.goHero.Weight;
                                                       }
                                                       return (int) power;
                                                   });

            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.power_current,
                                                   EventFieldType.ui32,
                                                   () =>
                                                   {
                                                       double power = 0.0;
                                                       var team = player.heroes.team;
                                                       var heroes = player.heroes.by_id;
                                                       if (team != null)
                                                       {
                                                           for (int i = 0; i < team.Count; i++)
                                                           {
                                                               if (heroes.ContainsKey(team[i]))
                                                               {
                                                                   power += heroes[team[i]].goHero.Weight;
                                                               }
                                                           }
                                                       }
                                                       return (int) power;
                                                   });

            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.pvp_rating,
                                                   EventFieldType.ui32,
                                                   () => { return player.pvp.rating; });

            // Get daily
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                    StatFieldsName.daily_01,
                                                    EventFieldType.pd,
                                                    () => {
                                                                if(player.daily_rewards != null)
                                                                {
                                                                    foreach (var d in player.daily_rewards)
                                                                    {
                                                                        if (d.Key == "daily_01" && d.Value.active)
                                                                            return d.Key;
                                                                    }
                                                                }

                                                                return "empty";
                                                           });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.daily_02,
                                                   EventFieldType.pd,
                                                   () => {
                                                             if(player.daily_rewards != null)
                                                            {
                                                                foreach (var d in player.daily_rewards)
                                                                {
                                                                    if (d.Key == "daily_02" && d.Value.active)
                                                                        return d.Key;
                                                                }
                                                            }
                                                             
                                                             return "empty";
                                                          });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.daily_03,
                                                   EventFieldType.pd,
                                                   () => {
                                                            if(player.daily_rewards != null)
                                                            {
                                                                foreach (var d in player.daily_rewards)
                                                                {
                                                                    if (d.Key == "daily_03" && d.Value.active)
                                                                        return d.Key;
                                                                }
                                                            }
                                                             
                                                             return "empty";
                                                          });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.daily_04,
                                                   EventFieldType.pd,
                                                   () => {
                                                            if(player.daily_rewards != null)
                                                            {
                                                                foreach (var d in player.daily_rewards)
                                                                {
                                                                    if (d.Key == "daily_04" && d.Value.active)
                                                                        return d.Key;
                                                                }
                                                            }
                                                             
                                                             return "empty";
                                                         });
            _statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.Global,
                                                   StatFieldsName.daily_05,
                                                   EventFieldType.pd,
                                                   () => {
                                                             if(player.daily_rewards != null)
                                                            {
                                                                foreach (var d in player.daily_rewards)
                                                                {
                                                                    if (d.Key == "daily_05" && d.Value.active)
                                                                        return d.Key;
                                                                }
                                                            }
                                                             
                                                             return "empty";
                                                         });

            // Get resting heroes count
            _statDataAggregator.registerFieldValue( StatFieldsName.FieldGroups.Global,
                                                    StatFieldsName.resting_heroes,
                                                    EventFieldType.ui16,
                                                    () => {
                                                            int count = 0;
                                                            var heroesValues = player.heroes.by_id;
                                                            foreach (var hero in heroesValues)
                                                            {
                                                                if (hero.Value.status == GOHeroStatus.recovery)
                                                                {
                                                                    ++count;
                                                                }
                                                            }

                                                            return count;
                                                          });
        }

        private void shutdownStat()
        {
            _statDataAggregator.Shutdown();
            _eventDispatcher.removeEventListener("game_start_received", gameStarted);
            if (_notificationCenter != null)
            {
                _notificationCenter.onNotificationTapped -= showNotification;
            }
        }

        private void gameStarted(object obj)
        {
            if (_player.service_options != null && _player.service_options.stat_data != null)
            {
                var statDataDictionary = _player.service_options.stat_data;
                foreach (var statData in statDataDictionary)
                {
                    var statKey = statData.Key;
                    _statDataAggregator.registerFieldValue( StatFieldsName.FieldGroups.Global,
                                                            statKey,
                                                            () =>
                                                            {
                                                                if (statKey.Contains("gold_value"))
                                                                {
                                                                    return _player.wealth.gold;
                                                                }

                                                                if (statKey.Contains("premium_value"))
                                                                {
                                                                    return _player.wealth.premium;
                                                                }

                                                                if (statKey.Contains("clan_id"))
                                                                {
                                                                    return (_player.clan != null && !string.IsNullOrEmpty(_player.clan.id))
                                                                        ? (object)int.Parse(_player.clan.id) : 0;
                                                                }
                                                                
                                                                if (_player.service_options.stat_data.ContainsKey(statKey))
                                                                    return _player.service_options.stat_data[statKey];
                                                                
                                                                return "error";
                                                            });
                }
            }
        }

        [ServerMessageHandler("battle_finish")]
        private void battleStaminaChange(Dictionary<string, object> message)
        {
            var heroesBeforeUpdate = getHeroesForStat(message);
            updateUsers(message);

            if ((heroesBeforeUpdate != null) && (heroesBeforeUpdate.Count > 0))
            {
                for (int i = 0; i < heroesBeforeUpdate.Count; i++)
                {
                    this.sendHeroStamina(player.heroes.by_id[heroesBeforeUpdate[i].id], heroesBeforeUpdate[i].stamina - player.heroes.by_id[heroesBeforeUpdate[i].id].stamina, "battle_ended", 0, true);
                }
            }
        }

        [ServerMessageHandler("hero_skip_time")]
        private void restoreStaminaChange(Dictionary<string, object> message)
        {
            var heroesBeforeUpdate = getHeroesForStat(message);
            var premBeforeUpdate = _player.wealth.premium;
            updateUsers(message);

            if ((heroesBeforeUpdate != null) && (heroesBeforeUpdate.Count > 0))
            {
                for (int i = 0; i < heroesBeforeUpdate.Count; i++)
                {
                    this.sendHeroStamina(player.heroes.by_id[heroesBeforeUpdate[i].id], 0, "prem_restore", Math.Abs(_player.wealth.premium - premBeforeUpdate));
                }
            }
        }

        private void sendHeroStamina(PlayerHero hero, int staminaChange, string reason, int prem = 0, bool isBattle = false)
        {
            var statEvent = new StatEvent(StatEventType.stamina_flow, new List<EventField>());
            statEvent.customFields.Add(new EventField("hero_id", EventFieldType.pd16, hero.id));
            statEvent.customFields.Add(new EventField("hero_lvl", EventFieldType.ui16, hero.l));
            statEvent.customFields.Add(new EventField("stamina_change", EventFieldType.ui16, staminaChange < 0 ? 0 : staminaChange));
            statEvent.customFields.Add(new EventField("current_stamina", EventFieldType.ui16, hero.status == GOHeroStatus.recovery ? 0 : hero.stamina));
            statEvent.customFields.Add(new EventField("reason", EventFieldType.gd, reason));
            if (prem > 0)
            {
                statEvent.customFields.Add(new EventField("price", EventFieldType.ui16, prem));
            }
            var stats = new List<StatFieldsName.FieldGroups>();
            stats.Add(StatFieldsName.FieldGroups.Global);
            if (isBattle) stats.Add(StatFieldsName.FieldGroups.BattleHeroStamina);
            _stat.sendEvent(statEvent, stats.ToArray());
        }

        private void showNotification()
        {
            sendNotifications("push_sent");
        }

        private void sendNotifications(string reason)
        {
            if(_notificationCenter == null)
            {
                return;
            }

            var notifications = _notificationCenter.popNotifications();
            if (notifications != null)
            {
                for(int i = 0; i < notifications.Count; i++)
                {
                    var statEvent = new StatEvent(  StatEventType.push_notification,
                                                    new List<EventField>()
                                                    { 
                                                        new EventField("push_id", EventFieldType.gd, notifications[i])
                                                        , new EventField("reason", EventFieldType.gd, reason)
                                                    });
                    _stat.sendEvent(statEvent, StatFieldsName.FieldGroups.Global);
                }
            }
        }

        private List<PlayerHero> getHeroesForStat(Dictionary<string, object> message)
        {
            var ret = new List<PlayerHero>();
            var userData = ServerMessageUtility.getUserFromEvent(message);

            if (userData == null)
            {
                return ret;
            }

            var heroesModifiedKeys = findHeroes(userData, HeroesKeyPath);

            if ((heroesModifiedKeys == null) || (heroesModifiedKeys.Count == 0))
            {
                return ret;
            }

            for (int i = 0; i < heroesModifiedKeys.Count; i++)
            {
                ret.Add(new PlayerHero{id = heroesModifiedKeys[i], stamina = player.heroes.by_id[heroesModifiedKeys[i]].stamina});	
            }

            return ret;
        }

        #endregion

        #region Game data

        private GOPlayer _player = new GOPlayer();
        private Dictionary<string, object> _playerRaw = new Dictionary<string, object>();

        public GOPlayer player
        {
            get
            {
                return _player;
            }
        }

        public Dictionary<string, object> playerRaw
        {
            get
            {
                return _playerRaw;
            }
        }

        public IEventDispatcher onDataChanged
        {
            get
            {
                return _onDataChanged;
            }
        }

        public GameSettingsServer gameSettings { get; private set;}

        public void restart()
        {
            _player = new GOPlayer();
            _playerRaw = new Dictionary<string, object>();
            _heroesWithStaminaBeforeUpdate = null;

			TheGame.ioc.getClass<IHeroTasksModel>(false).cleanOldTasks();

            ShipsBattleController.clear();
			cleanMissions();
            shutdownQuests();
            initQuests();
			shutdownStat();
			initStat();

			stateChangeTrackCancel(
				"rating"
				,ratingChanges, null
			);

			stateChangeTrack(
				"rating"
				,ratingChanges, null
			);
        }

        #endregion

        public override void Dispose()
        {
            _log.Log(LogTag, "Shutdown.");
			_activeMissionModels.Clear();
			
			_eventDispatcher.removeEventListener("XConnection.AuthenticationDone", onAuthenticationDone);
            shutdownQuests();
			shutdownStat();
			
			stateChangeTrackCancel(
				"rating"
				,ratingChanges, null
			);
			
            Server.shutdown();
		}

		public void loadGameData()
		{
			_heroesLibrary.update();
			TheGame.ioc.getClass<ISequenceImporter>(false).loadSequences(string.Empty, string.Empty);
			
			gameSettings = _simpleStorage.readObject<GameSettingsServer>("settings.json");
		}

        public void startTheGame(string stateName = null)
        {
            Server.sendMessage(new SMGameStart(stateName),
                                (Action<ServerAnswer>)((answer) => 
                                {
                                    if(answer.error)
                                    {
                                        _eventDispatcher.executeEvent("game_start_error", answer.errorType);
                                    }
                                }),
                                false,
                                false);
        }

        public void setBundlePart(string bundlePart, Action onDone, Action<string> onError)
        {
            Server.sendMessage(new SMSetBundlePart(bundlePart),
                (Action<string, Dictionary<string, object>>) ((command, userMessage) =>
                {
                    if (command != "set_bundle_part")
                        return;

                    onDone();
                }),
                onError,
                false);
        }

		public void remoteSave(string key, object data)
		{
			string jsonString = _jsonToDictionary.serialize(data);
			var utf8Array = Encoding.UTF8.GetBytes(jsonString);
			string base64String = Convert.ToBase64String(utf8Array);
			
			remoteSave(key, base64String);
		}
		
		public void remoteSave(string key, string data)
		{
			_player.storage[key] = data;
			Server.sendMessage(new SMStorageSet(key, data, "string"));
		}
		
		public string remoteLoad(string key)
		{
			if (player == null || player.storage == null || !player.storage.ContainsKey(key))
				return null;
			
			return player.storage[key];
		}
		
		public T remoteLoad<T>(string key) where T: class, new()
		{
			string base64String = remoteLoad(key);
			
			if (string.IsNullOrEmpty(base64String))
				return null;
			
			var utf8Array = Convert.FromBase64String(base64String);
			string jsonString = System.Text.Encoding.UTF8.GetString(utf8Array);
			
			if (string.IsNullOrEmpty(jsonString))
				return null;
			
			var result = _jsonToDictionary.parse(jsonString, false).asObject<T>();
			if (result == null)
			{
				_log.LogErrorFormat(LogTag, "Can't parse object stored in '{0}'!", key);
			}
			
			return result;
		}

		public void localSave(object toSave, string fileName)
		{
			string contents = _jsonToDictionary.serialize(toSave);
			var filePath = FileUtility.appendToPath("localsave", fileName);
			
			_storage.writeText(filePath, contents);
		}

		public T localLoad<T>(string fileName) where T : class, new()
		{
			var filePath = FileUtility.appendToPath("localsave", fileName);
            return loadObjectFromFile<T>(filePath);
		}

        public T loadObjectFromFile<T>(string fileName) where T : class, new()
        {
            string contents = null;
            try
            {
                contents = _storage.readText(fileName);
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(contents))
            {
                _log.LogErrorFormat(LogTag, "Can't load data from the file {0}", fileName);
                return null;
            }

            T result = null;
            try
            {
                result = _jsonToDictionary.parse(contents, false).asObject<T>();
            }
            catch
            {
            }

            if (result == null)
            {
                _log.LogErrorFormat(LogTag, "Can't parse object from the file '{0}'! Contents: '{1}'", fileName , contents);
            }
            return result;
        }

        public Action<ServerAnswer> preprocessUserAnswer(Action<string, Dictionary<string, object>> target, Action<string> onServerError)
        {
            return (answer) =>
            {
                if (answer.error)
                {
                    onServerError(answer.errorType);
                    return;
                }

                Dictionary<string, object> serverEvent = answer.eventList.FirstOrDefault() as Dictionary<string, object>;
                if (serverEvent == null)
                {
                    _log.LogError(LogTag, ServerMessageParseError);
                    onServerError(ServerMessageParseError);
                    return;
                }

                string name;
                if (!ObjectUtils.tryGetValue(serverEvent, "name", out name))
                {
                    _log.LogError(LogTag, ServerMessageParseError);
                    onServerError(ServerMessageParseError);
                    return;
                }

                var userMessage = ServerMessageUtility.getUserFromEvent(serverEvent);
                if (userMessage == null)
                {
                    _log.LogError(LogTag, ServerMessageParseError);
                    onServerError(ServerMessageParseError);
                    return;
                }

                target(name, userMessage);
            };
        }

        #region Message handlers
		
		#region Account update

		private void onAuthenticationDone(object parameters)
		{
			_log.Log(LogTag, "Authentication done");
			startTheGame();
		}

		#endregion

        #region Common

        [ServerMessageHandler("default")]						
        public void defaultMessageHandler(Dictionary<string, object> message)
        {
            updateUsers(message);
        }
        
		[ServerMessageHandler("game_start")]					
        public void gameStartMessageHandler(Dictionary<string, object> message)
        {
            updateUsers(message);
			_eventDispatcher.executeEventImmediately("game_start_received", null);

            TheGame.ioc.getClass<IPlayerState>(false).setInit(true);

            TheGame.ioc.getClass<IRecompenseAccruer>(false);
            TheGame.ioc.getClass<IGUINotificationAggregator>(false);
            TheGame.ioc.getClass<IRebootHintModel>(false);
            TheGame.ioc.getClass<INotificationQueue>(false);

            // Waiters create without state check
            IoCUtility.instantiateWithDependencies<RequestHeroCompleteWaiter>(TheGame.ioc);
            IoCUtility.instantiateWithDependencies<ClanWarCompleteWaiter>(TheGame.ioc);
            IoCUtility.instantiateWithDependencies<RatingChangedWaiter>(TheGame.ioc);
            IoCUtility.instantiateWithDependencies<ChatEnabledCompleteWaiter>(TheGame.ioc);
        }

		[ServerMessageHandler("subscriptions_update")]					
	    public void subscriptionsUpdate(Dictionary<string, object> message)
	    {
			updateUsers(message);
			_eventDispatcher.executeEvent("subscriptions_update", null);
	    }

		[UserStateHandler("counters")]
	    public void counterChangeHandler(Dictionary<string, object> message)
	    {
			_eventDispatcher.executeEvent("counter_changed", null);
	    }

		[UserStateHandler("flags")]
		public void flagsChangeHandler(Dictionary<string, object> message)
		{
			_eventDispatcher.executeEvent("global_flags_changed", null);
			foreach(var pair in message)
			{
				_eventDispatcher.executeEvent("global_flags_changed", pair.Key);
			}
		}

        public void ratingChanges(string path, Dictionary<string, object> message)
        {
            foreach (var pair in message)
            {
                if (pair.Key.Contains("player"))
                {
                    int old_rating = player.rating.player;
                    int new_rating = (int)pair.Value;

                    _log.LogFormat(LogTag, "Rating change: {0} - {1}", old_rating, new_rating);
                    _eventDispatcher.executeEvent("rating_changes", new int[] { old_rating, new_rating });
                }
            }
        }

		// Generate calls for all fields
        private void notifyAboutUpdates(Dictionary<string, object> dictionary, string root)
		{
			var flattenedKeys = ObjectUtils.flattenDictionary(dictionary, root);
			
			foreach (var item in flattenedKeys)
			{
				_onDataChanged.executeEvent(item, null);
			}
		}

        private void updateUsers(Dictionary<string, object> message)
        {
            Dictionary<string, object> userMessage;
            updateUsers(message, out userMessage);
        }

        private void updateUsers(Dictionary<string, object> message, out Dictionary<string, object> userMessage)
        {
            userMessage = ServerMessageUtility.getUserFromEvent(message);

            if (userMessage == null)
            {
                return;
            }

            updateUser(userMessage);
        }

        private void updateUser(Dictionary<string, object> user)
        {
            var oldActiveMissions = activeMissions != null ? new Dictionary<string, GOMission>(activeMissions) : null;
            saveHeroesStaminaBeforeUpdate();
            getPvPShipsBeforeUpdate();

            MergeObject.mergeObject(_player, user, MergeObject.MergeCommand.Merge);
            MergeObject.mergeDictionary(_playerRaw, user, MergeObject.MergeCommand.Merge);

            findUpdateHeroes(user);

            var freshActiveMissions = activeMissions;

            var startedMissions = substractFromDictionary(freshActiveMissions, oldActiveMissions);
            var endedMissions = substractFromDictionary(oldActiveMissions, freshActiveMissions);

            if (startedMissions != null)
            {
                onMissionsStartedHandler(startedMissions);
            }
			
			if (endedMissions != null)
            {
                onMissionsEndedHandler(endedMissions);
            }

            updatePvPShips();

            notifyAboutUpdates(user, "user");
        }

        private List<T> substractFromDictionary<T>(Dictionary<string, T> first, Dictionary<string, T> second) where T : class
        {
            if (first == null)
            {
                return null;
            }

            var diff = new List<T>();
            if ((second == null) || (second.Count == 0))
            {
                foreach (var keyValue in first)
                {
                    diff.Add(keyValue.Value);
                }
            }
            else
            {
                foreach (var keyValue in first)
                {
                    if (second.ContainsKey(keyValue.Key))
                    {
                        continue;
                    }

                    diff.Add(keyValue.Value);
                }

            }
            return diff;
        }

        #endregion

        #region Misc

        private string convertListToString(List<string> list)
        {
            return String.Join (",", list.ToArray());
        }

        /// <summary>
        /// Gets the global flag.
        /// </summary>
        /// <returns><c>true</c>, if global flag was gotten, <c>false</c> otherwise.</returns>
        /// <param name="flag">Flag.</param>
        public bool getGlobalFlag(GlobalFlags flag)
        {
            return player.getGlobalFlag(flag);
        }

        #endregion
		
		#endregion Message handlers
	}
}
