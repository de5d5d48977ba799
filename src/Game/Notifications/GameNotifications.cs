/*
 * Schedules local push notifications in named groups. rescheduleAllNotifications cancels every
 * local notification and stops unless push availability is set to true. Then, if the settings
 * allow pushes, it schedules the come-back reminders and, only for a player with at least one
 * hero, the booster, clan, tournament, weekly, task, stamina and tech tree reminders. Every
 * reminder goes through scheduleNotification, which adds a delay and drops any time that falls in
 * the local quiet window. Each call says whether its time is local platform time or UTC.
 */
namespace Game.Notifications {
	using Common;
	using Core;
	using Data;
	using Data.GameObjects;
	using Data.GameObjects.Clan;
	using Data.GameObjects.Tournament;
	using Data.Settings;
	using GameGUI;
	using GameGUI.Windows.Clan;
	using GameGUI.Windows.HeroCollection;
	using Platform;
	using Platform.Notifications;
	using Server;

	using Game.Clan.Event;
	using Game.PvP.Tournaments;
	using Game.TechTree;


	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	public class GameNotifications : IGameNotifications {
		const string LogTag = "GameNotifications";
		const string ComeBackGroup = "ComeBack";
		const string TournamentGroup = "Tournament";
		const string WeeklyGroup = "Weekly";
		const string PrivateerGroup = "Privateer";
		const string TaskGroup = "Task";
		const string FreeBoosterGroup = "FreeBooster";
		const string ClanGroup = "Clan";
		const string HeroesGroup = "Heroes";
		const string TechTreeGroup = "TechTree";

		const string GameTitle = "Pirate Tales";

		const string HeroesRecoveredKey = "push/heroes_recovered";
		const string PlayerDidntStartTheGameForLongTimeKey = "push/not_play";
		const string PreTournamentEndedKey15 = "push/pre_tournament_end_15";
		const string PreTournamentEndedKey60 = "push/pre_tournament_end_60";
		const string TournamentEndedKey = "push/tournament_end";
		const string FreeCurrencyBoosterKey = "push/free_currency_booster";
		const string FreeBoosterKey = "push/free_booster";
		const string ClanShopKey = "push/clan_shop_refresh"; 
		const string ClanStashKey = "push/clan_salary_available";
		const string ClanEventKey = "push/clan_event_reward";
		const string ClanRequestCooldownKey = "push/card_request_available";
		
		const string StaminaFullyRecoveredKey = "push/stamina_fully_recovered";
		const string TechTreeBuffUpgraded = "push/cabin_upgraded";

		const string WeeklyKey = "push/confrontation_sunday";
		const string PrivateerKey = "push/privateer_reward";
		const string TaskKey = "push/task_comleted";
		
		ILog _log;
		ISimpleLibrary<TournamentTemplate> _tournamentsLibrary;
		INotificationCenter _notificationCenter;
		IEventDispatcher _dispatcher;
		IPlatformStuff _platform;
		ILocalization _localization;
		IGameModel _gameModel;
		IGameSettings _gameSettings;
		IServerTime _serverTime;
		IClanModel _clanModel;

		readonly LazyInjection<ITechTreeModel> _techTreeModel = new LazyInjection<ITechTreeModel>();
		
		/// <summary>
		/// The quiet window is exclusive at both ends: 03:30 counts as night, while exactly
		/// 00:00:00 and 07:00:00 count as day.
		/// </summary>
		TimeSpan silenceModStart = new TimeSpan(0, 0, 0);
		TimeSpan silenceModEnd = new TimeSpan(7, 0, 0);
		
		public GameNotifications (ILog log, ISimpleLibrary<TournamentTemplate> tournamentsLibrary, INotificationCenter notificationCenter, IEventDispatcher dispatcher, IPlatformStuff platformStuff, ILocalization localization, IGameModel gameModel, IGameSettings gameSettings, IServerTime serverTime, IClanModel clanModel) {
			_log = log;
			_tournamentsLibrary = tournamentsLibrary;
			_notificationCenter = notificationCenter;
			_dispatcher = dispatcher;
			_platform = platformStuff;
			_localization = localization;
			_gameModel = gameModel;
			_gameSettings = gameSettings;
			_serverTime = serverTime;
			_clanModel = clanModel;
		}

		public void register() {
			_notificationCenter.registerLocalNotificationSettings();
			_notificationCenter.registerForRemoteNotifications();
			cancelAllLocalNotifications();
		}

		public void cancelAllLocalNotifications() {
			_notificationCenter.cancelAllLocalNotifications();
		}
		
		public void unregister() {
			_notificationCenter.unregisterForNotifications();
		}

		public void removeAppIconBadgeNumber() {
			_notificationCenter.removeAppIconBadgeNumber();
		}

		public void rescheduleAllNotifications() {
			// The controller and model are resolved from the container at call time rather than
			// taken from the injected fields.
			var controller = TheGame.ioc.getClass<IGameController>(false);
			IGameModel model = TheGame.ioc.getClass<IGameModel>(false);
			
			// Cancelling before the availability check means that a disabled or unset state leaves
			// nothing scheduled.
			cancelAllLocalNotifications();

			var pushNotificationsAvailability = controller.pushNotificationAvailability;
			if(!pushNotificationsAvailability.HasValue || !pushNotificationsAvailability.Value)
				return;
			
			var gameSettings = _gameSettings.settings;
			if(gameSettings.pushInitialize && gameSettings.pushNotifications) {
				rescheduleComeBackNotifications();
				if(model != null && model.player != null && model.player.heroes != null && 
					model.player.heroes.by_id != null && model.player.heroes.by_id.Count > 0) {
					rescheduleFreeBooster();
					rescheduleClan();
					rescheduleTournamentNotifications();
					rescheduleWeeklyNotification();
					rescheduleTask();
					rescheduleHeroesRecoverNotification();
					rescheduleTechTreeUpgradingBuff();
				}
			}
		}

		void rescheduleComeBackNotifications() {
			_notificationCenter.cancelAllLocalNotificationsInGroup(ComeBackGroup);

			var startThreshold = _platform.now.AddDays(3);
			var middleThreshold = _platform.now.AddDays(7);

			// Two reminders go out, 3 and 7 days from now, with distinct tags and no extra delay.
			scheduleNotification(false, startThreshold, _localization.localizedOrKey(PlayerDidntStartTheGameForLongTimeKey), GameTitle, ComeBackGroup, "not_play_3", 0);
			scheduleNotification(false, middleThreshold, _localization.localizedOrKey(PlayerDidntStartTheGameForLongTimeKey), GameTitle, ComeBackGroup, "not_play_7", 0);
		}

		void rescheduleHeroesRecoverNotification() {
			_notificationCenter.cancelAllLocalNotificationsInGroup(HeroesGroup);

			var heroesLibrary = TheGame.ioc.getClass<IHeroesLibrary>(false);
			if(heroesLibrary == null || heroesLibrary.heroKeys == null) {
				return;
			}
			
			var heroCollectionModel = TheGame.ioc.getClass<IHeroCollectionModel>(false);
			if(heroCollectionModel == null) {
				return;
			}

			long timeUntilFullStamina = 0;
			
			// Takes the longest time among all heroes, so the push comes when every hero is full.
			// With 120 and 900 seconds it fires at now plus 900 plus 60 seconds. If every value is
			// zero or there are no heroes, nothing is scheduled.
			foreach (PlayerHero hero in heroCollectionModel.heroes) {
				
				long heroTimeUntil = heroCollectionModel.timeUntilFullStamina(hero);
				timeUntilFullStamina = Math.Max(timeUntilFullStamina, heroTimeUntil);
			}

			if (timeUntilFullStamina <= 0) {
				return;
			}

			scheduleNotification(false, _platform.now.AddSeconds(timeUntilFullStamina), _localization.localizedOrKey(StaminaFullyRecoveredKey), GameTitle, HeroesGroup, "heroes_recovered", 60);
		}

		void rescheduleTechTreeUpgradingBuff() {
			_notificationCenter.cancelAllLocalNotificationsInGroup(TechTreeGroup);

			long timestamp = 0;
			string upgradingBuff = _techTreeModel.instance.getUpgradingBuff(out timestamp);

			if(string.IsNullOrEmpty(upgradingBuff) || timestamp <= 0)
				return;
			
			// The timestamp is a server unix time, so the remaining seconds come from server time
			// and are added to platform time. Completion at 1000 with server now at 400 fires at
			// now plus 600 plus 60 seconds.
			scheduleNotification(false, _platform.now.AddSeconds(timestamp - _serverTime.nowTimestamp), _localization.localizedOrKey(TechTreeBuffUpgraded), GameTitle, TechTreeGroup, "tech_tree_buff_upgraded", 60);
		}

		void rescheduleTournamentNotifications() {
			GOTournaments tournaments = _gameModel.player.tournaments;
			if(tournaments == null)
				return;
			
			_notificationCenter.cancelAllLocalNotificationsInGroup(TournamentGroup);

			var tournamentsAvailable = tournaments.available;
			if(tournamentsAvailable == null)
				return;

			foreach (var pair in tournamentsAvailable) {
				var id = pair.Key;
				var goTournament = pair.Value;

				// Only active tournaments get reminders. A missing template logs an error and ends
				// the loop, so tournaments later in enumeration order get nothing.
				var status = goTournament.statused();
				if(status != TournamentStatus.Active)
					continue;

				var template = _tournamentsLibrary.itemById(id);
				if(goTournament == null || template == null) {
					_log.LogErrorFormat(LogTag, "Tournament with id {0} not available", id);
					return;
				}

				// The end is the start plus the template duration in unix seconds, converted to a
				// UTC DateTime and scheduled as UTC.
				var stop = goTournament.start + template.duration;
				var stopDate = Utils.unixTimeStampToDateTime(stop);

				scheduleNotification(true, stopDate, _localization.localizedOrKey(TournamentEndedKey), GameTitle, TournamentGroup, "tournament_end", 60);
				tryToAddPreTournamentEnd(stopDate, 60, PreTournamentEndedKey60);
			}
		}

		void tryToAddPreTournamentEnd(DateTime utcStopTime, int minutes, string notificationKey) {
			// The pre-end reminder needs at least minutes plus 15 minutes left and fires exactly
			// minutes before the end. With 60 and an end at 20:00 UTC, a time of 18:30 leaves 90
			// minutes, which is at least 75, so it fires at 19:00.
			if((utcStopTime - Utils.currentUTCTime()).TotalMinutes >= (minutes + 15)) {
				var stopDate = utcStopTime.AddMinutes(minutes * -1);
				scheduleNotification(true, stopDate, _localization.localizedOrKey(notificationKey), GameTitle, TournamentGroup, "pre_tournament_end", 0);
			}
		}
		
		void rescheduleWeeklyNotification() {
			var now = _platform.now;
			
			// On Sunday nothing is scheduled, and a reminder also needs some storage key starting
			// with "weekly".
			if(now.DayOfWeek == DayOfWeek.Sunday)
				return;

			if(_gameModel == null || _gameModel.player == null ||  _gameModel.player.storage == null)
				return;

			if(!_gameModel.player.storageKeyExists(key => key.StartsWith("weekly"))) {
				return;
			}
			
			// DayOfWeek.Sunday is 0, so a Wednesday (3) adds 4 days. The reminder is then fixed at
			// 12:00 on that date.
			var nextSunday = now.AddDays((int)(DayOfWeek.Sunday - now.DayOfWeek + 7));
			var siestaEnd = new DateTime(nextSunday.Year, nextSunday.Month, nextSunday.Day, 12, 0, 0);
			scheduleNotification(false, siestaEnd, _localization.localizedOrKey(WeeklyKey), GameTitle, WeeklyGroup, "weekly_sunday", 0);		
		}

		void rescheduleTask() {

			if(_gameModel.player.daily_rewards == null) {
				return;
			}

			if(_gameModel.player.hero_tasks.active.Count == 0) {
				return;
			}

			var now = _platform.now;
			var durations = new List<long>();
			
			// Only running tasks count. Sorting the remaining seconds ascending picks the soonest,
			// so 300 and 50 give a push at now plus 50 plus 60 seconds.
			foreach (var task in _gameModel.player.hero_tasks.active) {
				if(task.Value.status == HeroTaskData.Status.run) {
					durations.Add(task.Value.ending_at - _serverTime.nowTimestamp);
				}
			}
			
			if(durations.Count > 0) {
				durations.Sort();
				scheduleNotification(false, now.AddSeconds(durations[0]), _localization.localizedOrKey(TaskKey), GameTitle, TaskGroup, "task_complete", 60);
			}
		}

		void rescheduleFreeBooster() {
			GOPlayerCooldownQuest freeReward;
			
			// For each of the two cooldown quests, the end is cooldown_at plus cooldown_duration,
			// and only a positive remainder against server now is scheduled.
			if(_gameModel.player.quests.on_cooldown.TryGetValue("quest_free_reward", out freeReward)) {
				long timerStartTimestamp = freeReward.cooldown_at;
				long timerDuration = freeReward.cooldown_duration;

				long endTimestamp = timerStartTimestamp + timerDuration;
				long secondsLeft = endTimestamp - _serverTime.nowTimestamp;
				
				if (secondsLeft > 0) {
					scheduleNotification(false, _platform.now.AddSeconds(secondsLeft), _localization.localizedOrKey(FreeCurrencyBoosterKey), GameTitle, FreeBoosterGroup, "free_currency_booster", 60);
				}
			}
			
			if(_gameModel.player.quests.on_cooldown.TryGetValue("quest_free_booster", out freeReward)) {
				long timerStartTimestamp = freeReward.cooldown_at;
				long timerDuration = freeReward.cooldown_duration;

				long endTimestamp = timerStartTimestamp + timerDuration;
				long secondsLeft = endTimestamp - _serverTime.nowTimestamp;
				
				if (secondsLeft > 0) {
					scheduleNotification(false, _platform.now.AddSeconds(secondsLeft), _localization.localizedOrKey(FreeBoosterKey), GameTitle, FreeBoosterGroup, "free_booster", 60);
				}
			}
		}

		void rescheduleClan() {
			_notificationCenter.cancelAllLocalNotificationsInGroup(ClanGroup);
			
			// Nothing is scheduled until clan data has arrived and the player is in a clan.
			if (!_clanModel.isDataReceived) {
				return;
			}
			
			if (!ClanGOHelper.isPlayerInClan) {
				return;
			}

			var expirationDate = _gameModel.player.clan.store.ended_at;
			DateTime dateNow = _platform.now;
			// The shop end must match "yyyy-MM-dd HH:mm:ss" exactly, or ParseExact throws a
			// FormatException.
			DateTime shopExpireDate = DateTime.ParseExact(expirationDate, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			// Seconds left are the shop end minus the server offset minus server now, all as unix
			// seconds, and they are added to platform now.
			var timestamp = shopExpireDate.dateTimeToUnixTimeStamp() - _serverTime.serverOffset - _serverTime.now.dateTimeToUnixTimeStamp();

			var shopExpireDateWithOffsetFromPlatform = dateNow.AddSeconds(timestamp);
			scheduleNotification(false, shopExpireDateWithOffsetFromPlatform, _localization.localizedOrKey(ClanShopKey), GameTitle, ClanGroup, "clan_shop", 60);

			var currentStashTime = ClanGOHelper.getCurrentStashTime();
			scheduleNotification(false, currentStashTime, _localization.localizedOrKey(ClanStashKey), GameTitle, ClanGroup, "clan_stash", 60);

			foreach (var kvp in _gameModel.player.clan.events) {
				ClanEventWrapper clanEvent = new ClanEventWrapper(kvp.Value.ident);
				// Only quest-type clan events are scheduled, each at platform now plus its
				// remaining duration cast to int.
				if(clanEvent.template.type == ClanEventType.quest) {
					int timerDuration = (int)clanEvent.getRemainDuration();
					var date = dateNow.AddSeconds(timerDuration);
					scheduleNotification(false, date, _localization.localizedOrKey(ClanEventKey), GameTitle, ClanGroup, "clan_event", 60);
				}
			}

			long cardRequestCooldown = 0;
			if (_gameModel.player.clan.cooldowns.ContainsKey("clan_hero_exp")) {
				cardRequestCooldown = _gameModel.player.clan.cooldowns["clan_hero_exp"];
			}
			
			// The card request cooldown is a unix time and is scheduled as UTC. A missing or zero
			// value schedules nothing.
			if (cardRequestCooldown > 0) {
				var cooldownFinishTime = cardRequestCooldown.unixTimeStampToDateTime();
				scheduleNotification(true, cooldownFinishTime, _localization.localizedOrKey(ClanRequestCooldownKey), GameTitle, ClanGroup, "card_request_available", 60);
			}
		}

		bool isNight(DateTime datetime, bool isUTC) {
			// When night pushes are enabled, no time counts as night.
			if(_gameSettings.settings.nightPushEnabled) {
				return false;
			}
			
			bool result = false;
			// A UTC time is tagged as UTC and converted to local time, while a local time is
			// checked as it is.
			DateTime datetimeNow = isUTC ? DateTime.SpecifyKind(datetime, DateTimeKind.Utc).ToLocalTime() : datetime;
			TimeSpan timeNow = datetimeNow.TimeOfDay;
			
			result = timeNow > silenceModStart && timeNow < silenceModEnd;
			_log.LogFormat(LogTag, "Datetime {0} is {1}", datetimeNow, result ? "night" : "day");
			
			return result;
		}

		void scheduleNotification(bool isUTCTime, DateTime time, string message, string title, string group, string tag, int addSeconds = 60) {
			// The delay is added before the night check. With the default, 06:59:30 becomes
			// 07:00:30 and is kept, while a time that lands in the window is dropped rather than
			// moved.
			var resultTime = time.AddSeconds(addSeconds);
			if (!isNight(resultTime, isUTCTime)) {
				if (isUTCTime) {
					_notificationCenter.scheduleNotificationUtc(resultTime, message, title, group, tag);
				} else {
					_notificationCenter.scheduleNotification(resultTime, message, title, group, tag);
				}
					
				_log.LogFormat(LogTag, "Scheduled notification at {0}{1} for: {2}", resultTime, isUTCTime ? " UTC" : string.Empty, tag);
			}
		}
	}
}
