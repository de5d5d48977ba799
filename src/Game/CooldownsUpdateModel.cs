/*
 * Keeps one scheduled server check for each timed section of the player state: hero stamina, hero
 * tasks, quests, PvP ships, offers, subscriptions and tech tree upgrades. Each handler runs when
 * its state path changes. It reads the matching dictionary from the player state and passes it to
 * updateScheduler with a filter and a way to compute each entry's end time. updateScheduler asks
 * the schedule updater for a task, keyed by the path, at the earliest end time. When the task
 * fires, it sends a check request built at that moment and then rescans the whole dictionary to
 * schedule the next end. The tech tree uses its own self-rescheduling loop instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.GameObjects;
using Game.Quest;
using Data.Server.Game.TechTree;
using Data.Server.Game;
using Data.Server;
using Game.TechTree;
using Server;

namespace Game
{
	public class CooldownsUpdateModel : ServerModel, ICooldownsUpdateModel
	{
		/// <summary>
		/// Each path is also the task ID for its section in the schedule updater, so cancelling or
		/// scheduling one section uses this string.
		/// </summary>
		private const string HeroesID = "heroes.by_id";
		private const string HeroTasksID = "hero_tasks.active";
		private const string QuestsCooldownsID = "quests.on_cooldown";
		private const string QuestsCurrentID = "quests.current";
		private const string PvPShipsID = "pvp_ships";
		private const string OffersCurrentID = "offers.current";
		private const string OffersCooldownsID = "offers.on_coldown";
		private const string TechTreeID = "tech_tree";
		private const string SubscriptionsID = "subscriptions.active";

		private const int CheckTimeout = 500;

		#region Injections

		private readonly IModelsScheduleUpdater _modelsScheduleUpdater;
		private readonly IPlayerState _playerState;
		private readonly IServerTime _serverTime;

		#endregion

		#region Lazy Injections

		private readonly LazyInjection<IQuestLibrary> _questLibrary = new LazyInjection<IQuestLibrary>();
		private readonly LazyInjection<ISimpleLibrary<PvPShipsTemplate>> _pvpShipsLibrary = new LazyInjection<ISimpleLibrary<PvPShipsTemplate>>();
		private readonly LazyInjection<ITechTreeModel> _techTreeModel = new LazyInjection<ITechTreeModel>();

		#endregion

		public CooldownsUpdateModel ( IModelsScheduleUpdater modelsScheduleUpdater, ILog log, Server.IServer server,
			IPlayerState playerState, IServerTime serverTime ) : base ( log, server, true )
		{
			_modelsScheduleUpdater = modelsScheduleUpdater;
			_playerState = playerState;
			_serverTime = serverTime;
		}

		/// <summary>
		/// Pending checks are cancelled before base disposal.
		/// </summary>
		public override void Dispose ( )
		{
			_modelsScheduleUpdater.cancelAll ( );
			base.Dispose ( );
		}

		/// <summary>
		/// Only cancels; a section is not scheduled again until its next state change arrives.
		/// </summary>
		public void restart ( )
		{
			_modelsScheduleUpdater.cancelAll ();	
		}

		[UserStateHandler (HeroesID)]
		public void heroesChanges ( Dictionary<string, object> serverEvent )
		{
			// A null event leaves the section's schedule untouched; the same guard opens every
			// handler except the tech tree one.
			if ( serverEvent == null )
				return;
			
			// Heroes on duty are skipped even with a stamina timestamp. The event's keys limit the
			// scan to changed heroes, and useCheckIDs makes the request name the heroes already
			// due.
			updateScheduler ( HeroesID, "heroes", _playerState.state.heroes.by_id, Value => Value.stamina_timestamp > 0 && Value.isOnDuty () == false
				, ( Key, Value ) => Value.stamina_timestamp, true, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (HeroTasksID)]
		public void heroTasksChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			// Only running tasks with an end time count; the request carries no IDs.
			updateScheduler ( HeroTasksID, "hero_tasks", _playerState.state.hero_tasks.active, Value => Value.status == HeroTaskData.Status.run && Value.ending_at > 0
				, ( Key, Value ) => Value.ending_at, false, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (QuestsCooldownsID)]
		public void questsCooldownChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			// Entries are filtered on cooldown_at but timed by cooldown_end_at.
			updateScheduler ( QuestsCooldownsID, "quests", _playerState.state.quests.on_cooldown, Value => Value.cooldown_at > 0
				, ( Key, Value ) => Value.cooldown_end_at, true, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (QuestsCurrentID)]
		public void questsActiveChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			var lib = _questLibrary.instance;

			// The end time is start plus the library duration, e.g. start_quest 1000 with a
			// duration of 300 schedules the check at 1300.
			updateScheduler ( QuestsCurrentID, "quests", _playerState.state.quests.current, Value => Value.start_quest > 0
				, ( Key, Value ) => Value.start_quest + lib.itemById ( Key ).duration, true, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (PvPShipsID)]
		public void pvpShipsChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			var lib = _pvpShipsLibrary.instance;

			// Here the path string also serves as the check ID sent to the server.
			updateScheduler ( PvPShipsID, PvPShipsID, _playerState.state.pvp_ships, Value => Value.start > 0
				, ( Key, Value ) => Value.start + lib.itemById ( Key ).duration, false, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (OffersCurrentID)]
		public void offersCurrentChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			updateScheduler ( OffersCurrentID, "offers", _playerState.state.offers.current, Value => Value.started_at > 0
				, ( Key, Value ) => Value.ends_at, false, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (OffersCooldownsID)]
		public void offersCooldownChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			// Uses the same rule as current offers, applied to offers on cooldown.
			updateScheduler ( OffersCooldownsID, "offers", _playerState.state.offers.on_coldown, Value => Value.started_at > 0
				, ( Key, Value ) => Value.ends_at, false, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (SubscriptionsID)]
		public void subscriptionsChanges ( Dictionary<string, object> serverEvent )
		{
			if ( serverEvent == null )
				return;

			// The next accrual is shifted by serverOffset minus clientOffset; e.g. nextAccure 5000
			// with offsets 30 and 10 is scheduled at 5020.
			updateScheduler ( SubscriptionsID, "subscriptions", _playerState.state.subscriptions.active, Value => Value.expired_at > 0 && Value.last_accure > 0
				, ( Key, Value ) => Value.nextAccure + (_serverTime.serverOffset - _serverTime.clientOffset), false, serverEvent.Keys.ToList () );
		}

		[UserStateHandler (TechTreeID)]
		public void tech_treeChanges ( Dictionary<string, object> serverEvent )
		{
			// The event payload is ignored, including null; the tech tree state is read again from
			// the model.
			updateTechTreeBuffsScheduler ();
		}

		private void updateTechTreeBuffsScheduler ()
		{
			// Cancelled first, so when no buff is upgrading no earlier task remains.
			_modelsScheduleUpdater.cancelTask (TechTreeID);

			long endAt = 0;
			var upgradingBuffName = _techTreeModel.instance.getUpgradingBuff (out endAt);
			if ( !string.IsNullOrEmpty (upgradingBuffName) )
			{
				// The completion callback calls this method again, so when one upgrade ends, the
				// next upgrading buff, if any, is scheduled.
				_modelsScheduleUpdater.sheduleTask (TechTreeID, endAt, 
					() => new Data.Server.Game.TechTree.SMCheck (), updateTechTreeBuffsScheduler);
			}
		}

		// for found min nearest time and call updates if needed
		private void updateScheduler<T> ( string taskID, string checkID, Dictionary<string, T> dictionary, Func<T, bool> filterFunc, Func<string, T, long> timeStampCalcFunc,
			bool useCheckIDs, List<string> checkList = null )
		{
			// Only changed keys are scanned, unless there is no key list or it has at least as
			// many keys as the dictionary; e.g. 2 changed keys in a 5-entry dictionary limit the
			// scan to those 2.
			var isCheckAll = checkList == null || checkList.Count >= dictionary.Count;

			if ( checkList == null )
				checkList = new List<string> ( dictionary.Keys );

			// Deferred LINQ query over the live dictionary: it is enumerated again at each use
			// below, including when the scheduled request is built, so it sees the contents at
			// that moment.
			var filterList = dictionary.Where ( e => filterFunc ( e.Value ) && ( isCheckAll || checkList.Contains ( e.Key ) ) );

			// The follow-up passes no key list, so it always rescans the whole dictionary.
			Action runCheck = () => updateScheduler ( taskID, checkID, dictionary, filterFunc, timeStampCalcFunc, useCheckIDs );

			if ( !filterList.Any () )
			{
				// After a full scan with nothing pending there is nothing to wait for, so the task
				// is dropped. After a partial scan, other entries may still be pending, so a full
				// rescan decides.
				if ( isCheckAll )
				{
					_modelsScheduleUpdater.cancelTask ( taskID );
				}
				else
				{
					runCheck ();
				}

				return;
			}

			// Only the earliest end among the filtered entries is scheduled; later ones are picked
			// up by the rescan that follows this task.
			var nearestCooldownTime = filterList.Min ( e => timeStampCalcFunc ( e.Key, e.Value ) );

			_modelsScheduleUpdater.sheduleTask (taskID, nearestCooldownTime,
				() =>
				{
					// The request lists only entries whose end time is already before the current
					// server time when it is built.
					if ( useCheckIDs )
					{
						var cooldownList = filterList.Where ( e => timeStampCalcFunc ( e.Key, e.Value ) < _serverTime.nowTimestamp ).Select ( e => e.Key ).ToList ();

						return new SMCheckWithIDs ( checkID, cooldownList );
					}

					// Fully qualified because both imported namespaces define SMCheck; the tech
					// tree check uses the other one.
					return new Data.Server.Game.SMCheck ( checkID );
				},
				runCheck
			);
		}
	}
}
