/*
 * Runs a clan-event boss fight. It builds a ClanEventWrapper for the event id, asks the server for
 * a battle preview, then shows an optional boss window and the prepare screen before the base
 * mediator's start and finish flow takes over. The boss is the first troop of the template's last
 * stage, shown after two unknown placeholder packs. While the fight runs it listens for clan-event
 * updates, and if this event finishes it reports a lost battle and leaves the battle screen. At
 * the end it sends the result, works out boss progress from the killed enemy set, and shows an end
 * dialog whose repeat button starts a new mediator.
 */
using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Clan.Event;
using Game.Stat;
using GameGUI;
using GameGUI.Windows;
using GameGUI.Windows.Clan;
using Server;
using Server.Auxiliary;

public class GUIBossMediator : GUIBaseBattleMediator
{
	private const string LogTag = "GUIBattleMediator";

	/// <summary>
	/// Event id given to initBattle. Later steps rebuild fresh wrappers from it: onBattleEnd,
	/// checkEventFinished and the repeat handler.
	/// </summary>
	protected string _eventId;

	/// <summary>
	/// Wrapper id of this event. checkEventFinished compares it with the identifier raised by
	/// onClanEventUpdate so that updates for other events are ignored.
	/// </summary>
	protected string _ident;

	protected ClanEventWrapper _eventWrapper;

	private LazyInjection<IClanEventsModel> _clanEventsModel = new LazyInjection<IClanEventsModel>();

	/// <summary>
	/// Keeps the handle from the finish-battle response. The same handle is also stored in
	/// _battleResult.resultRecompense.
	/// </summary>
	private RecompenseHandle result;

	public GUIBossMediator(ILog log, IGameModel gameModel, IGUIManager guiManager, IGOHeroFactory heroFactory) : base(log, gameModel, guiManager, heroFactory)
	{
	}

	protected override string serverBattleType
	{
		get
		{
			return "clan_event";
		}
	}

	protected override BattleType battleType
	{
		get
		{
			return BattleType.Boss;
		}
	}

	protected override GOHero[] previewEnemies
	{
		get
		{
			List<GOHero> list = new List<GOHero>();
			// Two unknown packs with ids 1 and 2 come before the boss, so the preview lists three
			// enemies and reveals only the last one.
			list.Add(new GOHeroUnknownPack(1)
			{
				Side = HeroSide.Enemy
			});
			list.Add(new GOHeroUnknownPack(2)
			{
				Side = HeroSide.Enemy
			});
			// Takes the first troop of the last stage as the boss. This indexing needs at least
			// one stage and one troop in that stage, or it throws.
			ClanEventHero clanEventHero = _eventWrapper.template.stages[_eventWrapper.template.stages.Count - 1].troops[0];
			list.Add(_heroFactory.getHero(clanEventHero.id, clanEventHero.l, clanEventHero.enhancement, 0));
			return list.ToArray();
		}
	}

	/// <summary>
	/// Rebuilds the wrapper from _eventId, so initBattle must have run first. It asks for a new
	/// preview and calls onComplete only after a fresh BossResult holds the current stage goal.
	/// </summary>
	public void updateMediator(Action onComplete)
	{
		_eventWrapper = new ClanEventWrapper(_eventId);
		_ident = _eventWrapper.id;
		SMBattlePreviewParams smBattlePreviewParams = new SMBattlePreviewParams();
		smBattlePreviewParams.event_id = _eventWrapper.id;
		requestBattle(smBattlePreviewParams, delegate
		{
			_battleResult.bossResult = new BossResult();
			_battleResult.bossResult.maxValue = _eventWrapper.getStageGoal();
			onComplete();
		});
	}

	protected override string getArena()
	{
		return _eventWrapper.template.client.arena;
	}

	protected override bool isUseFatality()
	{
		return false;
	}

	protected override bool isAutobattleEnabled
	{
		get
		{
			return false;
		}
	}

	public void initBattle(string eventId, BattleFlowParameters battleParameters)
	{
		_eventId = eventId;
		_parameters = battleParameters;
		_eventWrapper = new ClanEventWrapper(eventId);
		_ident = _eventWrapper.id;
		_battleResult.bossResult = new BossResult();
		_battleResult.bossResult.maxValue = _eventWrapper.getStageGoal();
		// An event that is not activated skips the server preview request and goes straight to the
		// boss window or the prepare screen.
		if (_eventWrapper.state != ClanEventWrapper.ClanEventState.activated)
		{
			battleRequested(null);
			return;
		}
		SMBattlePreviewParams smBattlePreviewParams = new SMBattlePreviewParams();
		smBattlePreviewParams.event_id = _eventWrapper.id;
		requestBattle(smBattlePreviewParams, delegate(Dictionary<string, object> request)
		{
			battleRequested(null);
		});
	}

	protected override void startBattle(BattleScreen screen)
	{
		base.startBattle(screen);
		// Subscribes only once the battle has started. Both onBattleEnd and checkEventFinished
		// remove the handler, so it does not outlive the fight.
		_clanEventsModel.instance.onClanEventUpdate += checkEventFinished;
	}

	private void battleRequested(Dictionary<string, object> data)
	{
		_reward = new RecompenseHelper();
		// The reward shown before battle is the clan points of the next stage. The battle itself
		// costs nothing, because getBattlePrice returns an empty helper.
		_reward.clan_points = _eventWrapper.getNextStageReward();
		ClanEventHero clanEventHero = _eventWrapper.template.stages[_eventWrapper.template.stages.Count - 1].troops[0];
		GOHero bossHero = _heroFactory.getHero(clanEventHero.id, clanEventHero.l, clanEventHero.enhancement, 0);
		// With the preview window, the prepare screen opens only when the boss presenter raises
		// onNext. Either path sets the boss weight and hides the auto button, in line with
		// isAutobattleEnabled being false.
		if (_parameters.isPreviewWindowAvailable)
		{
			BossPresenter bossPresenter = IoCHelper.instantiate<BossPresenter>();
			BossWindow bossWindow = _guiManager.loadWindow<BossWindow>();
			bossPresenter.init(bossWindow.GetComponent<BossView>(), _eventId, new GOHero[1]
			{
				bossHero
			}, this);
			bossPresenter.onNext += delegate
			{
				showPrepareScreen();
				_preparePresenter.setBossWeight(_eventWrapper.ident);
				_preparePresenter.hideAutoButton();
			};
			bossWindow.show();
		}
		else
		{
			showPrepareScreen();
			_preparePresenter.setBossWeight(_eventWrapper.ident);
			_preparePresenter.hideAutoButton();
		}
	}

	protected override void battlePrepared()
	{
		// Snapshots the team before the start request so the result can compare heroes before and
		// after.
		_battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
		_battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared);
	}

	protected override void onBattleEnd()
	{
		if (!_parameters.isShowEndSequence)
		{
			BattleController.instance.sendStat(_battleResult, false);
		}
		_clanEventsModel.instance.onClanEventUpdate -= checkEventFinished;
		// A fresh wrapper is read after the fight. initialValue still comes from the wrapper built
		// before it, so the two values give progress before and after.
		ClanEventWrapper eventWrapper = new ClanEventWrapper(_eventId);
		_battleResult.bossResult.initialValue = _eventWrapper.eventData.value;
		_battleServer.sendFinishBattle(_battleResult, delegate(RecompenseHandle result)
		{
			this.result = result;
			_battleResult.resultRecompense = result;
			_battleResult.rewards = result.recompense;
			_battleResult.bossResult.currentValue = eventWrapper.getProgressPointsBySet(_battleResult.enemySetKilled);
			_battleResult.resultDataReceived = true;
			if (onBattleEndReceived != null)
			{
				onBattleEndReceived();
			}
		});
	}

	protected override void showBattleEndDialogInner()
	{
		base.showBattleEndDialogInner();
		if (_parameters.isShowEndSequence)
		{
			BattleEndPresenter end = IoCHelper.instantiate<BattleEndPresenter>();
			end.show(_parameters, _battleResult, getBattleEndMode(_battleResult), _battleResult.resultRecompense);
			end.onClose += dialogClosed;
			// Repeat first unhooks onClose, so closing this dialog does not also navigate back. It
			// then turns off the preview window in the shared _parameters, and the new mediator
			// goes straight to the prepare screen.
			end.onRepeat += delegate
			{
				end.onClose -= dialogClosed;
				end.close();
				_parameters.isPreviewWindowAvailable = false;
				GUIBossMediator bossMediator = IoCHelper.instantiate<GUIBossMediator>();
				bossMediator.initBattle(_eventId, _parameters);
			};
		}
		else
		{
			// With no end sequence nothing shows the recompense, so its handle is disposed here.
			_battleResult.resultRecompense.Dispose();
		}
	}

	protected override void dialogClosed()
	{
		// Goes back only when the flag is set, the battle screen is on top, and a screen lies
		// below it.
		if (_parameters.isReturnOnPreviousScreen && _guiManager.currentScreen is BattleScreen && _guiManager.screenStackSize > 1)
		{
			_guiManager.openPreviousScreen();
		}
	}

	protected override RecompenseHelper getBattlePrice()
	{
		return new RecompenseHelper();
	}

	private BattleEndMode getBattleEndMode(BattleResult battleResult)
	{
		if (battleResult.isWin)
		{
			if (battleResult.rewards != null && !RecompenseHelperInfo.getInfo(battleResult.rewards).isEmpty)
			{
				return BattleEndMode.Continue;
			}
		}
		else if (_parameters.isReplayButtonAvailable)
		{
			return BattleEndMode.Continue;
		}
		return BattleEndMode.Continue;
	}

	private void checkEventFinished(string ident)
	{
		ClanEventWrapper clanEventWrapper = new ClanEventWrapper(_eventId);
		// Acts only on an update for this event whose fresh state is finished. Any other update is
		// ignored.
		if (ident == _ident && clanEventWrapper.state == ClanEventWrapper.ClanEventState.finished)
		{
			// Unsubscribes before acting so later updates cannot repeat the message or the finish
			// request.
			_clanEventsModel.instance.onClanEventUpdate -= checkEventFinished;
			MessageBoxWindow.showMessage("clan/event/boss/event_over_message", delegate
			{
				if (_guiManager.currentScreen is BattleScreen)
				{
					_guiManager.openPreviousScreen();
				}
			}, false);
			if (BattleController.instance != null)
			{
				_eventDispatcher.executeEvent("shot_paused", null);
			}
			// Reports a loss with no kills and stage 0. The empty callback means the server answer
			// is not used.
			_battleServer.sendFinishBattle(new BattleResult
			{
				isWin = false,
				killedEnemies = new int[0],
				enemySetKilled = 0
			}, delegate
			{
			});
		}
	}

	protected override void initStatData()
	{
		base.initStatData();
		// The values are lambdas read at reporting time, so event_result reflects the final
		// enemySetKilled, for example "stage_2".
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "battle_reason", EventFieldType.td, () => "clan_event");
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "event_typr", EventFieldType.td16, () => "boss");
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "event_id", EventFieldType.td16, () => _eventId);
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvE, "event_result", EventFieldType.td16, () => "stage_" + _battleResult.enemySetKilled);
	}
}
