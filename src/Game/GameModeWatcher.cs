/*
 * Runs deferred game actions at moments when the player can watch the game. Watchers derive from
 * GameModeWatcherInstance and register themselves on construction. They join the active list while
 * needUpdates returns true. The first active watcher attaches listeners for dialog, scene, screen,
 * camera, effects-mode and interaction events, and the last one leaving detaches them. Each such
 * event tries the active watchers in ascending order, and the first watcher with a non-negative
 * order whose moment came ends the pass. idleMoment and its related checks combine screen, window,
 * interaction, input-block, letterbox and camera state for watchers to test.
 */
using System;
using System.Collections.Generic;
using Game.Mission;
using Game.Quest;
using GameGUI;
using GameGUI.ScreenManagement;
using static Game.SceneObjects;
using Core;

namespace Game
{
	public class GameModeWatcher : IGameModeWatcher
	{
		/// <summary>
		/// Every registered watcher, active or not; reset disposes them.
		/// </summary>
		private readonly List<GameModeWatcherInstance> _allWatchers = new List<GameModeWatcherInstance> ( );
		/// <summary>
		/// Watchers that currently want updates, kept sorted by order.
		/// </summary>
		private readonly List<GameModeWatcherInstance> _activeWatchers = new List<GameModeWatcherInstance> ( );
		/// <summary>
		/// A reused snapshot for iteration, since running a watcher can add it to or remove it from
		/// the active list during the pass.
		/// </summary>
		private readonly List<GameModeWatcherInstance> _watchersCopy = new List<GameModeWatcherInstance> ( );
		private const string LogTag = "GameModeWatcher";

		#region Inject

		private readonly IRegionObjectsInteractor _regionInteractor;
		private readonly IQuestController _questController;
		private readonly IScreenManager _screenManager;
		private readonly IEventDispatcher _dispatcher;
		private readonly IGameEffects _gameEffects;
		private readonly IGUIManager _guiManager;
		private readonly ILog _log;

		#endregion

		public GameModeWatcher ( IRegionObjectsInteractor regionInteractor, IQuestController questController
			, IScreenManager screenManager, IEventDispatcher dispatcher, IGameEffects gameEffects
			, IGUIManager guiManager, ILog log )
		{
			_regionInteractor = regionInteractor;
			_questController = questController;
			_screenManager = screenManager;

			_dispatcher = dispatcher;
			_gameEffects = gameEffects;
			_guiManager = guiManager;
			_log = log;
		}

		public string environmentRegion
		{
			get
			{
				// Returns the current screen's environment scene name in lower case, or null when
				// there is no screen or no scene.
				var screenData = _screenManager.currentScreen;
				if (screenData == null || screenData.environmentScene == null)
					return null;

				return screenData.environmentScene.ToLower ( );
			}
		}

		#region Init

		/// <summary>
		/// Attached only while at least one watcher is active; shutdownListeners must remove the
		/// same set.
		/// </summary>
		private void initListeners ( )
		{
			// subscribe for dialog controller
			_dispatcher.addEventListener ( "no_dialogs_opened", updateWatchers );
			_dispatcher.addEventListener ( "SceneMapper.ScenesLoaded", updateWatchers );
			_dispatcher.addEventListener ( "screen_ready", updateWatchers );
			_dispatcher.addEventListener ( "camera_animation_complete", updateWatchers );
			_gameEffects.onModeChanged += updateWatchers;
			_regionInteractor.onInteracted += updateWatchers;
			_regionInteractor.onStoppedInteract += updateWatchers;
		}

		private void shutdownListeners ( )
		{
			// unsubscribe for dialog controller
			_dispatcher.removeEventListener ( "no_dialogs_opened", updateWatchers );
			_dispatcher.removeEventListener ( "SceneMapper.ScenesLoaded", updateWatchers );
			_dispatcher.removeEventListener ( "screen_ready", updateWatchers );
			_dispatcher.removeEventListener ( "camera_animation_complete", updateWatchers );
			_gameEffects.onModeChanged -= updateWatchers;
			_regionInteractor.onInteracted -= updateWatchers;
			_regionInteractor.onStoppedInteract -= updateWatchers;

			_log.Log ( LogTag, "all subscribers done", false );
		}

		#endregion

		#region Other methods

		// register all GameModeSubscribers to provider
		public void register ( GameModeWatcherInstance subscriber )
		{
			_allWatchers.Add ( subscriber );
		}

		// add subscriber to provider 
		public void add ( GameModeWatcherInstance subscriber )
		{

			// Listeners are attached only when the count goes from zero to one.
			if ( _activeWatchers.Count == 0 )
			{
				initListeners ( );
			}
			
			_activeWatchers.Add ( subscriber );
			// Ascending order, so watchers with negative order run first in each pass.
			_activeWatchers.Sort (( item1, item2 ) => item1.order.CompareTo ( item2.order ) );

			_log.LogFormat ( LogTag, "subscriber '{1}' added, current count '{0}'", _activeWatchers.Count, subscriber.GetType ( ).Name );

			// Gives the new watcher an immediate chance to run instead of waiting for the next
			// event.
			updateWatchers ( );
		}

		// remove subscriber from provider 
		public void remove ( GameModeWatcherInstance subscriber )
		{

			_activeWatchers.Remove ( subscriber );
			_log.LogFormat ( LogTag, "subscriber '{0}' removed", subscriber.GetType ( ).Name );

			// Listeners are detached once no watcher is active.
			if ( _activeWatchers.Count == 0 )
			{
				shutdownListeners ( );
			}
		}

		// update all subscribers for checking
		public void updateWatchers ( )
		{
			updateWatchers ( null );
		}

		// reset all subscribers 
		public void reset ( )
		{
			// Each Dispose unsubscribes its watcher through remove, which detaches listeners when
			// the active list empties; both lists are then cleared.
			for ( var i = 0; i < _allWatchers.Count; i++ )
			{
				_allWatchers[ i ].Dispose ( );
			}

			_allWatchers.Clear ( );
			_activeWatchers.Clear ( );

			_log.Log ( LogTag, "all watchers disposed", false );
		}

		// moment when user can see game process
		public bool idleMoment ( )
		{
			// True only if a region or ship battle screen is ready, no region interaction runs, no
			// GUI window is open, input is not blocked, no letterbox is shown and the camera is
			// still.
			var result = ( regionScreenReady ( ) || shipBattleScreenReady ( ) ) && noInteraction ( ) && _guiManager.currentWindow == null
				&& !_gameEffects.inputBlocked && !_gameEffects.letterboxed && !cameraAnimated ( );

			return result;
		}

		// return true when camera is taking new place or animation is shaking
		public bool cameraAnimated ( )
		{
			// A missing camera controller counts as not animated.
			return SceneObjectInstance<PlaneCameraController>.instance != null &&
			       SceneObjectInstance<PlaneCameraController>.instance.isCameraAnimated;
		}

		public bool noInteraction ()
		{
			return _regionInteractor.currentInteraction == null;
		}

		public bool regionScreenReady ( )
		{
			var current = _guiManager.currentScreen as RegionScreen;
			return current != null && current.isReady;
		}
		
		public bool shipBattleScreenReady ( )
		{
			var current = _guiManager.currentScreen as ShipBattle;
			return current != null && current.isReady;
		}
		
		#endregion

		#region Local
		// update all watchers in current providing group
		private void updateWatchers ( object dummy )
		{
			if ( _activeWatchers.Count == 0 )
				return;

			_watchersCopy.Clear ( );
			_watchersCopy.AddRange ( _activeWatchers );

			for ( var i = 0; i < _watchersCopy.Count; i++ )
			{
				var subscriber = _watchersCopy[ i ];
				// A true result from a watcher with order 0 or above ends the pass; negative-order
				// watchers never do. E.g. with orders -1, 2 and 5: if -1 and 2 both fire, 5 waits
				// for the next event.
				if ( subscriber.runWhenPossible ( ) && subscriber.order >= 0 )
				{
					break;
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Base for one deferred action. Subclasses report whether they still need updates, whether the
	/// moment came and what to do then. The constructor registers with the service, and init must
	/// be called afterwards to join the active list.
	/// </summary>
	public abstract class GameModeWatcherInstance : IDisposable
	{
		/// <summary>
		/// Sort key within a pass; values below zero do not end the pass when the watcher fires.
		/// </summary>
		public abstract int order { get; }
		public bool disposed { get; private set; }

		#region Inject

		protected readonly IGameModeWatcher _gameModeWatcher;

		protected GameModeWatcherInstance( IGameModeWatcher _gameModeWatcher )
		{
			this._gameModeWatcher = _gameModeWatcher;
			_gameModeWatcher.register( this );
		}

		#endregion

		#region Base methods

		// should return true if need to updates
		protected abstract bool needUpdates ( );

		// should return true if moment for action came
		protected abstract bool momentCame ( );

		// should do action here if momentCame returned true
		protected abstract void onMomentCame ( );

		#endregion

		private bool _subscribed;

		/// <summary>
		/// Setting this mirrors the change into the service's active list. Setting the same value
		/// does nothing, and a disposed watcher cannot subscribe again.
		/// </summary>
		private bool subscribed
		{
			get { return _subscribed; }
			set
			{
				if ( disposed && value )
					return;

				if ( _subscribed == value )
					return;

				_subscribed = value;

				// event flow
				if ( value )
				{
					_gameModeWatcher.add ( this );
				}
				else
				{
					_gameModeWatcher.remove ( this );
				}
			}
		}

		public void init ( )
		{
			// Call after construction: if the base constructor did this, needUpdates would run
			// before the subclass constructor body.
			subscribed = needUpdates ( );
		}

		public virtual void Dispose ( )
		{
			if ( disposed )
				return;

			// disposed is set first so nothing can resubscribe; setting subscribed to false then
			// removes the watcher from the active list.
			disposed = true;
			subscribed = false;
		}

		/// <summary>
		/// Run if possible
		/// </summary>
		/// <returns>If true - moment came, if false - call update later</returns>
		public bool runWhenPossible ( )
		{
			if ( disposed )
				return false;

			// The assignment both unsubscribes and returns false.
			if ( !needUpdates ( ) )
				return subscribed = false;

			var result = momentCame ( );

			if ( result )
			{
				onMomentCame ( );
			}
			
			// Checked again after the action, which may have finished the watcher's work; the
			// watcher leaves the active list if it no longer needs updates.
			subscribed = needUpdates ( );

			return result;
		}
	}
}
