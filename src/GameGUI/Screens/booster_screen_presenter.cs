/*
 * Shows a batch of opened boosters to the player, either chest by chest on a BoosterScreen or as
 * gear widgets. BoosterScreenWaiter waits until the region screen is ready, blocks input and hands
 * a copy of its boosters to BoosterScreenPresenterHelper. The helper sends queues holding any
 * positive inventory amount to chained GearBooster widgets, and all other queues to a
 * BoosterScreen driven by BoosterScreenPresenter. The presenter's coroutine presents each chest,
 * waits for a click or the open callback, then shows currency rewards and each hero with its
 * earlier count. Closing disposes the booster handles and returns to the previous screen or fades
 * out.
 */
using Core;
using Platform;
using UnityEngine;
using Common;
using System;
using Data;
using System.Collections;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using Game.Inventory;
using Game.Quest;
using GameGUI.Windows;
using GameGUI.Windows.HeroCollection;

namespace GameGUI.Screens {

/// <summary>
/// Used through a single showBoosterItems call after construction. The constructor hides the close
/// button and initialises the view before any booster is shown.
/// </summary>
public class BoosterScreenPresenter {
	private readonly IGUIManager _guiManager;
	private readonly IPlayerState _playerState;
	private readonly IGameEffects _gameEffects;
	private readonly ILocalization _localization;
	private readonly IHomeThreadHelper _homeThread;
	
	private readonly IBoosterScreenView _view;
	
	private BoosterWrapper _showingBooster;

	public BoosterScreenPresenter(
		ILocalization localization, 
		IGUIManager guiManager, 
		IPlayerState playerState, 
		IGameEffects gameEffects, 
		IHomeThreadHelper homeThread,
		IHeroCollectionModel heroCollectionModel, 
		IBoosterScreenView view, 
		IBoosterScreenModel model
		) {
		_guiManager = guiManager;
		_homeThread = homeThread;
		_playerState = playerState;
		_gameEffects = gameEffects;
		_localization = localization;
		
		_view = view;
		_view.closeButton = false;
		_view.init();

	}

	/// <summary>
	/// The array is taken before the coroutine dequeues, so the close handler can still reach
	/// boosters already shown. The same handler is also passed as the coroutine's second argument.
	/// </summary>
	public void showBoosterItems(Queue<BoosterWrapper> boosters) {
		var boostersArray = boosters.ToArray();
		
		_view.onAskClose += () => {
			Utils.executeForAll(boostersArray, booster => booster.handle.Dispose());

			if (_playerState.state.getGlobalFlag(GlobalFlags.tutorial_finished)) {
				_guiManager.openPreviousScreen(typeof(BattleScreen).Name);
			} else {
				_gameEffects.showFader(true, null, _view.close);
			}
		};
		_gameEffects.unblockInput(BlockSender.BoosterScreen);
		_homeThread.executeCoroutine(showBoostersCoroutine(boosters), _view.onAskClose);
	}
	private IEnumerator showBoostersCoroutine(Queue<BoosterWrapper> boosters) {
		// Failures in each step are reported with an index naming that step (0 present, 1 open
		// chest, 2 reset view, 3 currency, 4 hero), and the loop carries on.
		var send = new Action<int, Exception>((int index, Exception ex) => {
			Flogs.SendErrorToFlog("BoosterScreenError", "Error", "Index " + index, ex.ToString());
		});
		// If presenting the first booster throws, this always-true condition lets both waits below
		// finish at once.
		var chestOpened = new Func<bool>(() => true);
			
		var hasCurrency = false;
		while (boosters.Count > 0) {

			try {
				_view.continueButtonState = "open_chest";
				_showingBooster = boosters.Dequeue();
				hasCurrency = _showingBooster.handle.recompense.getInfo().hasCurrency;
				
				_view.toggleTitleCurrency(hasCurrency);

				// The id shown prefers imitateBoosterId, then chestId, then boosterId, skipping
				// any that are null or empty.
				chestOpened = boosterPresenter(!string.IsNullOrEmpty(_showingBooster.imitateBoosterId) 
					? _showingBooster.imitateBoosterId 
				    : !string.IsNullOrEmpty(_showingBooster.chestId) 
						    ? _showingBooster.chestId 
						    : _showingBooster.boosterId
				);
			} catch(Exception ex) { send(0, ex); }

			// Ends on a Continue click or when the view reports the chest opened. If the click
			// came first, the chest is opened explicitly and waited on a second time.
			yield return new ContinueClickOrCondition(_view, chestOpened); //aka skip the animation
			
			if (!chestOpened()) {
				try {
					_view.openChest();
				} catch (Exception ex) { send(1, ex); }

				yield return new ContinueClickOrCondition(_view, chestOpened); //aka skip the opening chest animation
			}

			try {
				_view.clean();
				_view.closeButton = true;
				_view.continueButtonState = "continue";
			} catch (Exception ex) { send(2, ex); }
			
			// Currency rewards appear in a RewardBlender scaled by 1.5. An extra click is awaited
			// only when heroes follow them.
			if (hasCurrency) {
				try {
					var bl = RewardBlender.load();
					bl.transform.localScale *= 1.5f;
					bl.showWorld(_view.chestRewardBlenderPosition, _showingBooster.handle.recompense);
					_showingBooster.handle.Dispose();
				} catch (Exception ex) { send(3, ex); }

				if (_showingBooster.heroes.Count > 0) {
					yield return new ContinueClick(_view);
				}
			}

			var heroesCount = _showingBooster.heroes.Count;
			foreach (var boosterHero in _showingBooster.heroes) {
				try {
					_view.presentHero(updateCurrentHeroCount(boosters, boosterHero));
				} catch (Exception ex) { send(4, ex); }
				
				// No click is awaited here after the last hero, because the button-state change
				// and click below cover it. For example, 3 heroes wait twice here.
				if (--heroesCount > 0) {
					yield return new ContinueClick(_view);
				}
			}
			_view.continueButtonState = boosters.Count > 0 ? "next_chest" : "exit";
			yield return new ContinueClick(_view);
		}
	}
		
	/// <summary>
	/// previousCount is the hero's current exp minus what this booster and every booster still
	/// queued add for the same id. For example, exp 50, this booster adds 5 and a later one adds
	/// 10, giving 35.
	/// </summary>
	private BoosterHero updateCurrentHeroCount(Queue<BoosterWrapper> boosters, BoosterHero boosterHero) {
		boosterHero.previousCount = currentHeroCount(boosters, boosterHero, false);
		return boosterHero;
	}

	/// <summary>
	/// With alreadyGiven set, the hero's own added amount is not subtracted, only those in the
	/// remaining queue. Boosters already dequeued are never counted.
	/// </summary>
	private int currentHeroCount(Queue<BoosterWrapper> boosters, BoosterHero boosterHero, bool alreadyGiven) {
		var removeCount = alreadyGiven ? 0 : boosterHero.added;
		var boosterHeroId = boosterHero.id;
		boosters.executeForAll(booster => {
			booster.heroes.executeForAll(hero => {
				if (hero.id == boosterHeroId) {
					removeCount += hero.added;
				}
			});
		});

		return _playerState.state.heroes.by_id[boosterHeroId].exp - removeCount;
	}
	/// <summary>
	/// Wait that finishes on the view's next Continue event, or as soon as the condition returns
	/// true. It unsubscribes itself only when the click arrives.
	/// </summary>
	private class ContinueClickOrCondition : ICoroutineInstruction {
		private readonly IBoosterScreenView _view;
		private readonly Func<bool> _condition;
		private bool _ready;

		public ContinueClickOrCondition(IBoosterScreenView view, Func<bool> condition) {
			_view = view;
			_condition = condition;
			_view.onContinue += complete;
		}

		private void complete() {
			_view.onContinue -= complete;
			_ready = true;
		}

		public bool ready {
			get { return _ready || _condition(); }
		}
	}

	/// <summary>
	/// Wait that finishes only on a Continue event raised after it was constructed.
	/// </summary>
	private class ContinueClick : ICoroutineInstruction {
		private readonly IBoosterScreenView _view;

		public ContinueClick(IBoosterScreenView view) {
			_view = view;
			_view.onContinue += complete;
		}

		private void complete() {
			_view.onContinue -= complete;
			ready = true;
		}

		public bool ready { get; private set; }
	}

	/// <summary>
	/// Returns a condition that turns true once the view invokes the open callback. A null or empty
	/// id gives an empty display name.
	/// </summary>
	private Func<bool> boosterPresenter(string boosterId) {
		var boosterName = string.IsNullOrEmpty(boosterId) ? string.Empty : _localization.localizedOrKey(LocPath.Item.Name(ItemType.booster, boosterId));
		var opened = false;
		_view.presentBooster(boosterName, boosterId, () => {
			opened = true;
		});

		return () => opened;
	}
}

public static class BoosterScreenPresenterHelper {
	/// <summary>
	/// A null or empty queue calls onDone at once. When any booster has a positive inventory
	/// amount, the whole queue goes to gear widgets and onDone runs immediately, not when they
	/// close. Otherwise onDone is attached to the BoosterScreen's destruction.
	/// </summary>
	public static void showBoosterItems(Queue<BoosterWrapper> boosters, Action onDone = null) {
		if (boosters == null || boosters.Count == 0) {
			onDone?.Invoke();
			return;
		}

		var guiManager = TheGame.ioc.getClass<IGUIManager>();
		var hasGear = false;
		foreach (var booster in boosters) {
			foreach (var bItem in booster.handle.recompense.inventory) {
				if (bItem.Value > 0) hasGear = true;
			}
		}
		if (hasGear) {
			openGearBooster(boosters, guiManager.currentWindow.GetComponent<Transform>().parent);
			onDone?.Invoke();
		} else {
			guiManager.openScreen<BoosterScreen>(string.Empty, screen => {
				var presenter = TheGame.ioc.instantiateWithDependencies<BoosterScreenPresenter>(screen);
				presenter.showBoosterItems(boosters);
				if (onDone != null) {
					screen.onDestroy += x => onDone();
				}
			});
		}
	}

	/// <summary>
	/// Dequeues one booster per widget and re-enters from the widget's completion callback, so
	/// boosters appear one after another until the queue is empty.
	/// </summary>
	private static void openGearBooster(Queue<BoosterWrapper> boosters, Transform parent) {
		if (boosters.Count == 0) return;
		Debug.Log("Open gear booster!");
		var current = boosters.Dequeue();
		var loader = TheGame.ioc.getClass<IGUILoader>();
		var widget = loader.loadWidget<GearBooster>();
		GUIUtils.defaults(widget, parent);
		
		var rtr = widget.GetComponent<RectTransform>();
		var rtp = parent.GetComponent<RectTransform>();
		var rect = rtr.rect;
		rect.Set(0,0,rtp.rect.width,rtp.rect.height);
		
		widget.init(current, true, () => {
			openGearBooster(boosters, parent);
		});
	}
}

/// <summary>
/// Watches the game mode and starts the booster display once, when the region screen is ready.
/// </summary>
public class BoosterScreenWaiter : GameModeWatcherInstance {
	private readonly IGameEffects _gameEffects;
	private List<BoosterWrapper> _boosters;
	private bool _isStarted;
	public BoosterScreenWaiter(IGameModeWatcher _gameModeWatcher, IGameEffects gameEffects) : base(_gameModeWatcher) {
		_gameEffects = gameEffects;
	}
	
	public override int order { get { return 0; } }

	/// <summary>
	/// _boosters is stored before the base init() is called.
	/// </summary>
	public void init(List<BoosterWrapper> boosters) {
		_boosters = boosters;
		_gameEffects.unblockInput(BlockSender.BoosterScreen);
		init();
	}
	
	/// <summary>
	/// Stops asking for updates once every booster handle is disposed or the display has started.
	/// </summary>
	protected override bool needUpdates() {
		return _boosters.has(item => !item.handle.disposed) && !_isStarted;
	}

	protected override bool momentCame() {
		return _gameModeWatcher.regionScreenReady();
	}

	protected override void onMomentCame() {
		_isStarted = true;
		_gameEffects.blockInput(false, null, BlockSender.BoosterScreen);
		BoosterScreenPresenterHelper.showBoosterItems(new Queue<BoosterWrapper>(_boosters));
	}
}

}
