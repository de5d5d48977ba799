/*
 * Defines the string keys for global events, dispatches events to handlers keyed by those names,
 * and holds a typed buffer of shared objects. Each name maps to one multicast Action<object>:
 * addEventListener combines handlers into it, and the returned DisposableEventHandler or
 * removeEventListener takes them out again. executeEvent wraps the name and argument in a task and
 * hands it to the home thread helper, which later calls dispatch. executeEventImmediately runs the
 * handlers at once. GlobalBuffer keeps one object per GlobalBufferType and returns null when the
 * entry is missing or has another type.
 */
using System;
using System.Collections.Generic;
using Common;


namespace Core {
	
	/// <summary>
	/// Event keys are compared as plain strings, so any two constants with equal text are the same
	/// event to the dispatcher.
	/// </summary>
	public class GlobalEventsName {

		public const string GameStart="game_start_received";

		public const string GameStartError="game_start_error";

		public const string GameLoaded="game_loaded";

		//--------------------
		//screen events
		//--------------------
		public const string ScreenReady="screen_ready";

		public const string ScreenClosed="screen_closed";

		//--------------------------
		// dialogs events
		//--------------------------
		public const string DialogShowed="dialog_showed";

		public const string DialogReady="dialog_ready";

		public const string DialogClosed="dialog_closed";

		public const string NoDialogsOpened="no_dialogs_opened";

		//--------------------
		// otherui events
		//--------------------
		public const string TutorialTipRemove="tip_remove";

		public const string TutorialArrowRemove="arrow_remove";

		public const string TutorialHandRemove="hand_remove";

		public const string OtherUIOpened="otherui_opened";

		public const string OtherUIClosed="otherui_closed";
	  
		public const string OtherUIRefreshed="otherui_refreshed";

		//-----------------------



		public const string InteractWithObject="interact_with_object";
		
		public const string LevelUp="level_up";	
		
		public const string RatingChanges="rating_changes";
		
		public const string MissionLoaded="mission_loaded";
		
		public const string SequenceStart="sequence_start";
		
		public const string SequenceEnd="sequence_end";
		
		public const string CounterChanged="counter_changed";
		
		public const string GlobalFlagsChanged="global_flags_changed";
		
		/// <summary>
		/// Carries the same text as GlobalFlagsChanged, so raising either one reaches the listeners
		/// of both.
		/// </summary>
		public const string ConcreteGlobalFlagChanged="global_flags_changed";
		
		public const string ExecuteAllQuests="execute_all_quests";

		public const string QuestActive="quest_available";

		public const string QuestFinished="quest_finished";

		public const string QuestComplete="quest_complete";

		public const string SceneObjectUpdate="scene_object_update";

		public const string BattleComplete="battle_complete";

		public const string GestureShowed="gesture_showed";

		public const string GestureSuccess="gesture_success";

		public const string GestureClose="gesture_close";

		public const string GestureLockFail="gesture_lock_fail";

		public const string GestureShow="gesture_show";

		public const string GestureHide="gesture_hide";

		public const string GestureEnabled="gesture_enabled";
		
		public const string ShotPaused="shot_paused";
		
		public const string ShotPlayed="shot_played";

		public const string PreviousShotPausedState="prev_shot_paused";

		public const string OnNewShotPlayed="new_shot_played";

		public const string EncounterChanged="encounter_changed";

		public const string RecoveriedCountHeroesChanged="heroes_recovery_changed";

		public const string PreviewTeamChanged="preview_team_change";

		public const string ScenesLoaded="SceneMapper.ScenesLoaded";

		public const string OnBeforeReplacingScene="SceneMapper.OnBeforeReplacingScene";

		public const string InteractWithZoomedTargetStop="interact_with_zoomed_stop";

		public const string RequestEnemyHeroes="request_enemy_heroes";

		public const string PortraitInteract="hero_portrait_interact";

		public const string TryOpenScreen="try_open_screen";

		public const string HelpshiftNotificationUpdate="helpshift_notification_update";
		public const string TaskFilled="Task.Filled";

		public const string CameraAnimated="camera_animation_complete";

		// tutorial falows (intro, tutorial, region, game)
		public const string TutorialComplete ="tutorial_complete";
		public const string IntroComplete = "intro_complete";
		public const string RegionComplete ="region_complete";

		public const string OneElementInteractiveLock ="one_element_interactive_lock";
		public const string PersonStatusOnClanChange ="person_status_chan_change";
		public const string UserProfileChange ="user_profile_change";

		public const string InterfaceUIChange ="interface_refresh";
		public const string InterfaceUIModeChanged ="interface_uimodechanged";

		public const string RequestRefresh = "request_refresh";
		public const string RequestAdded = "request_added";
		public const string ChatMessageUpdate = "chat_message_upd";
		public const string ProfileUpdate = "profile_update";

		public const string ClanWarStateChange = "clan_war_state_change";
		public const string ClanWarGetCurrentState = "clan_war_get_state";
		public const string ClanWarPrepare = "clan_war_prepare";
		public const string ClanWarEnd = "clan_war_end";

		public const string ChangeCabinVisible="change_cabins_visible";
		public const string ChatEnabled="chat_enabled";
		public const string ChangeChatRooms="change_chatRooms_visible";
		public const string NewMessageNotifGUI="new_message_notif_gui";
		public const string DeleleteMessageNotifGUI="delete_message_notif_gui";
		public const string SeenMessageNotifGUI="seen_message_notif_gui";
		public const string NewMessageNotifQueue="new_message_notif_queue";

		public const string BackButtonPressed="back_button_pressed";

		public const string CustomThirdpartyEvent="custom_thirdparty_events";

		public const string SubscriptionsUpdate="subscriptions_update";

		//---------------------------
	}

	/// <summary>
	/// The handler table is a plain Dictionary with no locking, so adding, removing and dispatching
	/// all share it directly.
	/// </summary>
	public class EventDispatcher : IEventDispatcher {
		/// <summary>
		/// Carries a name and an argument through the home thread helper's single object parameter
		/// until dispatch unpacks them.
		/// </summary>
		class EventDispatcherTask {
			public string eventName {
				get;
				set;
			}
			
			public object parameter {
				get;
				set;
			}
		}
		
		//----------------------------------
		public class DisposableEventHandler : IDisposable{
			private IEventDispatcher creator;
			private Action<object> handler;
			private string eventName;

			/// <summary>
			/// Remembers the exact delegate instance, because delegate removal matches by equality
			/// and needs the same target and method that were added.
			/// </summary>
			public DisposableEventHandler(IEventDispatcher creator, Action<object> handler, string eventName) {
				this.creator = creator;
				this.handler = handler;
				this.eventName = eventName;

			}
			
			#region IDisposable implementation
			
			/// <summary>
			/// Disposing twice just tries the removal again; once the handler is gone, removing it
			/// leaves the chain unchanged.
			/// </summary>
			public void Dispose ()
			{
				creator.removeEventListener(eventName,handler);
			}
			
			#endregion
		}
		
		private const string LogTag = "EventDispatcher";

		/// <summary>
		/// A key stays in the table after its last handler is removed, and its value then becomes
		/// null, which executeEventImmediately checks for.
		/// </summary>
		private Dictionary<string, Action<object>> _handlers = new Dictionary<string, Action<object>> ();

		public EventDispatcher( IHomeThreadHelper homeThread, ILog log ){
			_homeThreadHelper = homeThread;
			_log = log;
		}

		IHomeThreadHelper _homeThreadHelper;

		ILog _log;

		/// <summary>
		/// Added to error log lines so you can tell which dispatcher instance reported a failing
		/// handler.
		/// </summary>
		public string logTag { get ; set ; }

		/// <summary>
		/// Delivery is deferred: handlers run when the home thread helper invokes dispatch, not
		/// during this call.
		/// </summary>
		public void executeEvent(string eventName, object parameter) {
			EventDispatcherTask task = new EventDispatcherTask(){ eventName = eventName, parameter = parameter };
			_homeThreadHelper.execute(dispatch, task);
		}

		public void executeEventImmediately(string eventName, object parameter) {
			Action<object> eventAction;
			// An event with no registered key is dropped without any message.
			if(_handlers.TryGetValue(eventName, out eventAction)){
				if(eventAction == null) {
					return;
				}
				// The whole multicast chain is one call, so if one handler throws, the handlers
				// after it in that chain do not run for this event; the exception is logged and
				// not rethrown.
				try { 
					eventAction(parameter);
				}
				catch(Exception e) {
					_log.LogErrorFormat(LogTag, "({0}) Unhandled exception in event handler! {1}", logTag, e.ToString());
				}
			}
		}
		
		/// <summary>
		/// A handler added twice for one name runs twice per event, and each Dispose or remove
		/// takes away one occurrence.
		/// </summary>
		public IDisposable addEventListener(string eventName, Action<object> newHandler) {
			if (_handlers.ContainsKey(eventName)) {
				_handlers[eventName]+=newHandler;
			} else {
				_handlers.Add(eventName, newHandler);
			}
			// Keep the returned object if you want to unsubscribe with Dispose; discarding it
			// leaves the handler registered.
			return new DisposableEventHandler(this,newHandler,eventName);
		}
		
		/// <summary>
		/// Nothing happens if the name was never registered or the handler is not in its chain.
		/// </summary>
		public void removeEventListener(string eventName, Action<object> newHandler) {
			if (_handlers.ContainsKey(eventName)) {
				_handlers[eventName]-=newHandler;
			}
		}
		
		/// <summary>
		/// Callback for the home thread helper; the parameter is always the EventDispatcherTask
		/// built in executeEvent.
		/// </summary>
		void dispatch(object parameter) {
			EventDispatcherTask t = (EventDispatcherTask)parameter;
			executeEventImmediately(t.eventName,t.parameter);
		}
	}

	/// <summary>
	/// Stores one object per GlobalBufferType; setDataOfType passes the value to AddOrReplace on
	/// the dictionary.
	/// </summary>
	public class GlobalBuffer : IGlobalBuffer {

		Dictionary<GlobalBufferType, object> _data = new Dictionary<GlobalBufferType, object>();

		public void setDataOfType(GlobalBufferType type, object value) {
			_data.AddOrReplace(type, value);
		}

		/// <summary>
		/// Returns null both for a missing key and for a stored value that is not a T, because the
		/// lookup result is cast with 'as'.
		/// </summary>
		public T getDataOfType<T>(GlobalBufferType type)  where T : class {
			object result;
			_data.TryGetValue(type, out result);
			return result as T;
		}

		/// <summary>
		/// Removing a key that is not present does nothing.
		/// </summary>
		public void removeFromBuffer(GlobalBufferType type)  {
			_data.Remove(type);
		}
	}
}
