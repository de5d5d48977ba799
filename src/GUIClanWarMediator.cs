/*
 * Handles a clan war battle against a rival. initBattle requests the battle and reads enemies,
 * autobattle flag and price, enemy buffs and rival id from the answer under "battle.<current
 * battle id>". Preparation is limited by prepareEndTime: showPrepare shows the remaining seconds,
 * and battlePrepared will not start once that moment has passed. Callers follow progress through
 * the onBattleStarted and onPrepareClose events and the nullable battleResult.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Stat;
using GameGUI;
using GameGUI.Windows;
using Server;
using Server.Auxiliary;

public class GUIClanWarMediator : GUIBaseBattleMediator
{
	private const string LogTag = "GUIClanWarMediator";

	public string rivalId;

	/// <summary>
	/// Null until the finish-battle response arrives, then holds whether the battle was won.
	/// </summary>
	public bool? battleResult;

	public event Action onBattleStarted;

	public event Action onPrepareClose;

	public bool isBattleFound
	{
		get
		{
			// True once the server answer has given at least one enemy hero.
			return _enemies != null && _enemies.Count > 0;
		}
	}

	protected override string serverBattleType
	{
		get
		{
			return "clan_war";
		}
	}

	public DateTime prepareEndTime { get; set; }

	public int prepareRemainTime
	{
		get
		{
			// Whole seconds left, cut down toward zero: 90.7 seconds gives 90. After the deadline
			// the value is negative.
			return (int)(prepareEndTime - DateTime.Now).TotalSeconds;
		}
	}

	public GUIClanWarMediator(ILog log, IGameModel gameModel, IGUIManager guiManager, IGOHeroFactory heroFactory) : base(log, gameModel, guiManager, heroFactory)
	{
	}

	protected override string getArena()
	{
		return BattleArena.Ship.ToString();
	}

	protected override BattleType battleType
	{
		get
		{
			return BattleType.ClanWar;
		}
	}

	protected override RecompenseHelper getBattlePrice()
	{
		return new RecompenseHelper();
	}

	public void initBattle(string warId, BattleFlowParameters battleParameters, Action onDone)
	{
		_parameters = battleParameters;
		SMBattlePreviewParams smBattlePreviewParams = new SMBattlePreviewParams();
		smBattlePreviewParams.war_id = warId;
		// Sends the request itself and reads the answer fields below before calling onDone.
		_battleServer.requestBattleASYNC(serverBattleType, smBattlePreviewParams, delegate(Dictionary<string, object> serverAnswer)
		{
			_enemies = getEnemyHeroes(serverAnswer);
			object autobattleEnable = ObjectUtils.firstByPath(serverAnswer, "battle." + _battleServer.currentBattleId + ".autobattle_enable");
			if (autobattleEnable != null)
			{
				// The autobattle flag and price are overwritten only when the answer contains
				// them.
				_isAutoBattleActive = (bool)autobattleEnable;
			}
			RecompenseParser recompenseParser = new RecompenseParser();
			object autobattlePrice = recompenseParser.parse(ObjectUtils.firstByPath(serverAnswer, "battle." + _battleServer.currentBattleId + ".autobattle_price"));
			if (autobattlePrice != null)
			{
				_autoBattlePrice = autobattlePrice as RecompenseHelper;
			}
			Dictionary<string, object> dictionary = ObjectUtils.firstByPath(serverAnswer, "battle." + _battleServer.currentBattleId + ".buffs") as Dictionary<string, object>;
			if (dictionary != null)
			{
				foreach (KeyValuePair<string, object> item in dictionary)
				{
					// Each buff value is parsed as a float from its string form. Dictionary.Add
					// throws if a key is already in _enemyBuffs.
					_enemyBuffs.Add(item.Key, float.Parse(item.Value.ToString()));
				}
			}
			// Null when the answer has no rival_id or it is not a string. The "rival" stat field
			// reports this value.
			rivalId = ObjectUtils.firstByPath(serverAnswer, "battle." + _battleServer.currentBattleId + ".battle_params.rival_id") as string;
			if (onDone != null)
			{
				onDone();
			}
		});
	}

	public void showPrepare()
	{
		showPrepareScreen();
		// The timer starts from the seconds remaining when the prepare screen is shown.
		_preparePresenter.setTimer(prepareRemainTime);
	}

	public void cancelBattle()
	{
		_battleServer.cancelWarBattle();
	}

	private void battleRequested(Dictionary<string, object> data)
	{
		BattlePresenter manager = IoCHelper.instantiate<BattlePresenter>();
		_guiManager.currentWindow.isModal |= _parameters.isOpenDialogsModal;
	}

	protected override void battlePrepared()
	{
		// Past the deadline it closes an open prepare window, shows a timeout message and sends
		// nothing to the server.
		if (DateTime.Now > prepareEndTime)
		{
			if (_guiManager.currentWindow != null && _guiManager.currentWindow is BattlePrepareWindow)
			{
				_guiManager.currentWindow.close(true, true);
			}
			MessageBoxWindow.showMessage("dialog/message/description/wait_time_over");
			return;
		}
		_battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
		_battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared);
		// Raised right after the start request is sent, without waiting for the server reply.
		if (this.onBattleStarted != null)
		{
			this.onBattleStarted();
		}
	}

	protected override void onBattleEnd()
	{
		if (!_parameters.isShowEndSequence)
		{
			BattleController.instance.sendStat(_battleResult, false);
		}
		_battleServer.sendFinishBattle(_battleResult, delegate(RecompenseHandle result)
		{
			bool isWin = _battleResult.isWin;
			// battleResult is set only here, from the local win flag, once the finish response
			// arrives.
			battleResult = isWin;
			_battleResult.resultRecompense = result;
			_battleResult.rewards = result.recompense;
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
			BattleEndPresenter battleEndPresenter = IoCHelper.instantiate<BattleEndPresenter>();
			battleEndPresenter.show(_parameters, _battleResult, getBattleEndMode(_battleResult), _battleResult.resultRecompense);
			battleEndPresenter.onClose += dialogClosed;
		}
		else
		{
			// With no end sequence nothing shows the recompense, so its handle is disposed here.
			_battleResult.resultRecompense.Dispose();
		}
	}

	protected override void dialogClosed()
	{
		if (_parameters.isReturnOnPreviousScreen && _guiManager.currentScreen is BattleScreen && _guiManager.screenStackSize > 1)
		{
			_guiManager.openPreviousScreen();
		}
	}

	protected override void onPrepareClosed()
	{
		base.onPrepareClosed();
		if (this.onPrepareClose != null)
		{
			this.onPrepareClose();
		}
	}

	private BattleEndMode getBattleEndMode(BattleResult battleResult)
	{
		// Returns Continue for every result.
		return BattleEndMode.Continue;
	}

	protected override void initStatData()
	{
		base.initStatData();
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleClanWar, "battle_reason", EventFieldType.td, () => "clan_war");
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleClanWar, "rival", EventFieldType.td16, () => rivalId);
	}
}
