/*
 * Runs a PvP building battle. initBattle creates a building model for the building type, records
 * its reward timing, requests a preview and opens the prepare screen, whose lock state follows
 * building state changes. Starting waits for a "battle_started" server message and checks it for
 * an error before the base flow continues. After the fight a new building model is created. The
 * end dialog waits for both the finish response and a building state update, then two frames. A
 * win adds skip time to the building timer and, once the reward timer has run out, offers a claim
 * mode that adds and collects the building rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Server.Battle;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.PvP.Building;
using Game.Stat;
using GameGUI;
using GameGUI.Windows;
using Server;
using Server.Auxiliary;

public class GUIBuildingMediator : GUIBaseBattleMediator
{
	private const string LogTag = "GUIEncounterMediator";

	private string _buildingId;

	/// <summary>
	/// Created with the mediator, but showBattleEndEnum replaces it with a new instance before
	/// showing the dialog.
	/// </summary>
	private BattleEndPresenter _battleEndPresenter = IoCHelper.instantiate<BattleEndPresenter>();

	private LazyInjection<IHomeThreadHelper> _homeThreadHelper = new LazyInjection<IHomeThreadHelper>();

	private LazyInjection<ISmartFactory<IPvPBuildingModel>> _pvpBuildingFactory = new LazyInjection<ISmartFactory<IPvPBuildingModel>>();

	private LazyInjection<IServer> _server = new LazyInjection<IServer>();

	private IPvPBuildingModel _pvpBuildingModel;

	private ISimpleLibrary<PvPBuildingTemplate> _buildingLibrary;

	private Action _onBattleStarted;

	private RecompenseHandle _battleEndResult;

	/// <summary>
	/// Set when the finish-battle response arrives. It is one of the two conditions
	/// showBattleEndDialogInner waits for.
	/// </summary>
	private bool _battleEndReceived;

	/// <summary>
	/// Set by the one-shot building state update after the fight. It is the other condition for the
	/// end dialog.
	/// </summary>
	private bool _buildingUpdateReceived;

	/// <summary>
	/// Owner id recorded when the prepare screen was last locked. -1 means it has not been locked
	/// since this mediator was created.
	/// </summary>
	private long _lastLockOwnerID = -1L;

	/// <summary>
	/// Makes sure repeated claim presses send only one claim request.
	/// </summary>
	private bool _claimed;

	/// <summary>
	/// Remembers that the end dialog was asked for, so a late building update can show it.
	/// </summary>
	private bool _battleEndWasRequested;

	public GUIBuildingMediator(ILog log, IGameModel gameModel, IGUIManager guiManager, IGOHeroFactory heroFactory, ISimpleLibrary<PvPBuildingTemplate> buildingLibrary) : base(log, gameModel, guiManager, heroFactory)
	{
		_buildingLibrary = buildingLibrary;
	}

	protected override BattleType battleType
	{
		get
		{
			return BattleType.PVPBuilding;
		}
	}

	protected override string serverBattleType
	{
		get
		{
			return "pvp_building";
		}
	}

	protected override string getArena()
	{
		// The arena name is taken from the building template with all spaces removed, for example
		// "Old Fort" becomes "OldFort".
		return _buildingLibrary.itemById(_pvpBuildingModel.buildingType).battle_arena.Replace(" ", string.Empty);
	}

	public void initBattle(string buildingId, BattleFlowParameters battleParameters, Action onBattleStarted)
	{
		_buildingId = buildingId;
		// A model is created and then bound to a building by setting buildingType. lastState is
		// read only after that.
		_pvpBuildingModel = _pvpBuildingFactory.instance.create() as IPvPBuildingModel;
		_pvpBuildingModel.buildingType = _buildingId;
		_parameters = battleParameters;
		PvPBuildingWrapper lastState = _pvpBuildingModel.lastState;
		// Overall time comes from the template's rewards_duration. Time before battle is the time
		// already spent, which is later used to compute time after the battle.
		_battleResult.buildingResult = new BuildingResult();
		_battleResult.buildingResult.buildingOverallTime = lastState.template.rewards_duration;
		_battleResult.buildingResult.buildingTimeBeforeBattle = lastState.timeSpent;
		PvPBuildingData building_data = lastState.building.building_data;
		SMBattlePreviewParams smBattlePreviewParams = new SMBattlePreviewParams();
		smBattlePreviewParams.ident = _buildingId;
		// The lock state is applied right after the prepare screen opens, because updateStatus
		// does nothing to the presenter until it is loaded.
		requestBattle(smBattlePreviewParams, delegate
		{
			showPrepareScreen();
			updateStatus();
		});
		_onBattleStarted = onBattleStarted;
		// updateStatus removes this handler itself once the prepare presenter is gone or unloaded.
		_pvpBuildingModel.onPvpBuildingStateChanged += updateStatus;
	}

	protected override void battlePrepared()
	{
		_battleResult.heroesBeforeBattle = heroesCopy(_gameModel.player.heroes.team);
		_battleServer.sendStartBattle(_isAutoBattle, battleServerPrepared);
	}

	protected override void startBattle(BattleScreen screen)
	{
		base.startBattle(screen);
		if (_onBattleStarted != null)
		{
			_onBattleStarted();
		}
	}

	protected override void battleServerPrepared(Dictionary<string, object> message)
	{
		// Removing before adding leaves exactly one handler even if this is called more than once.
		_server.instance.onData -= checkMessageName;
		_server.instance.onData += checkMessageName;
	}

	private void checkMessageName(string command, Dictionary<string, object> message)
	{
		if (command == "battle_started")
		{
			// Unsubscribes on the first "battle_started" message. Other commands are ignored.
			_server.instance.onData -= checkMessageName;
			// An empty or null message continues at once. A missing user section or a result with
			// status "error" shows an error and stops, using the server message text or
			// "connection_error".
			if (message != null && message.Count > 0)
			{
				Dictionary<string, object> userFromEvent = ServerMessageUtility.getUserFromEvent(message);
				if (userFromEvent == null)
				{
					MessageBoxWindow.showError("connection_error");
					return;
				}
				Dictionary<string, object> dictionary = ObjectUtils.firstByPath(userFromEvent, "service_battle.result") as Dictionary<string, object>;
				if (dictionary != null)
				{
					string text = (string)(dictionary.ContainsKey("status") ? dictionary["status"] : null);
					if (text == "error")
					{
						MessageBoxWindow.showError((string)(dictionary.ContainsKey("message") ? dictionary["message"] : "connection_error"));
						return;
					}
				}
			}
			base.battleServerPrepared(message);
		}
	}

	protected override object getAttackProbabilityFromCommand(Dictionary<string, object> message)
	{
		// Reads "battle.<current battle id>.probability_attack" from the user section of the
		// message.
		return ObjectUtils.firstByPath(ServerMessageUtility.getUserFromEvent(message), "battle." + _battleServer.currentBattleId + ".probability_attack");
	}

	protected override void onBattleEnd()
	{
		// A new model after the fight makes the awaited state change reflect the post-battle
		// building, and the end dialog reads that state.
		_pvpBuildingModel = _pvpBuildingFactory.instance.create() as IPvPBuildingModel;
		_pvpBuildingModel.buildingType = _buildingId;
		_pvpBuildingModel.onPvpBuildingStateChanged += buildingUpdateReceived;
		_battleServer.sendFinishBattle(_battleResult, delegate(RecompenseHandle result)
		{
			_battleEndResult = result;
			_battleEndReceived = true;
			_battleResult.rewards = result.recompense;
			_battleResult.resultDataReceived = true;
			if (onBattleEndReceived != null)
			{
				onBattleEndReceived();
			}
		});
	}

	private void buildingUpdateReceived(string buildingType)
	{
		_pvpBuildingModel.onPvpBuildingStateChanged -= buildingUpdateReceived;
		_buildingUpdateReceived = true;
		// If the end dialog was already asked for but held back, it is shown now.
		if (_battleEndWasRequested)
		{
			showBattleEndDialogInner();
		}
	}

	/// <summary>
	/// The unused parameter lets this method match the onPvpBuildingStateChanged handler signature.
	/// </summary>
	private void updateStatus(string dummy = null)
	{
		PvPBuildingData building_data = _pvpBuildingModel.lastState.building.building_data;
		_log.LogFormat("GUIEncounterMediator", "PvP building availability {0}", _pvpBuildingModel.lastState.available);
		if (_preparePresenter != null && _preparePresenter.loaded)
		{
			// A building with no owner counts as owner 0.
			long num = ((building_data.owner != null) ? building_data.owner.id : 0);
			// Closed gives a temporary lock and locked gives an error lock, each recording the
			// owner. Otherwise the screen unlocks only if it was never locked or the owner is
			// unchanged: locked under owner 42, then free under owner 7, it stays locked.
			if (building_data.closed)
			{
				_preparePresenter.lockMe("dialog/pvp_building/button/shuffling", LockReason.Temporary);
				_lastLockOwnerID = num;
			}
			else if (building_data.locked)
			{
				_preparePresenter.lockMe("dialog/general/button/busy", LockReason.Error);
				_lastLockOwnerID = num;
			}
			else if (_lastLockOwnerID < 0 || num == _lastLockOwnerID)
			{
				_preparePresenter.unlockMe();
			}
		}
		else
		{
			_pvpBuildingModel.onPvpBuildingStateChanged -= updateStatus;
		}
	}

	protected override void showBattleEndDialogInner()
	{
		_battleEndWasRequested = true;
		// The flag is set before the check, so whichever awaited event comes last calls back in
		// and passes.
		if (!_battleEndReceived || !_buildingUpdateReceived)
		{
			return;
		}
		base.showBattleEndDialogInner();
		_homeThreadHelper.instance.executeCoroutine(showBattleEndEnum());
	}

	private IEnumerator showBattleEndEnum()
	{
		// Waits two frames before building the end dialog.
		yield return null;
		yield return null;
		_battleEndPresenter = IoCHelper.instantiate<BattleEndPresenter>();
		if (_battleResult.isWin)
		{
			BattleEndMode mode = BattleEndMode.Continue;
			// Time after battle is time before plus the template's skip_time, for example 300 + 60
			// = 360.
			_battleResult.buildingResult.buildingTimeAfterBattle = _battleResult.buildingResult.buildingTimeBeforeBattle + _pvpBuildingModel.lastState.template.skip_time;
			// With no time left until reward, the dialog uses Claim mode and the template rewards
			// are added to the battle rewards shown.
			if (_pvpBuildingModel.lastState.building.building_data.time_left_until_reward <= 0)
			{
				mode = BattleEndMode.Claim;
				_battleResult.rewards += _pvpBuildingModel.lastState.template.rewards;
			}
			_battleEndPresenter.show(_parameters, _battleResult, mode, _battleEndResult);
			// Closing disposes the building model and returns to the previous screen.
			_battleEndPresenter.onClose += delegate
			{
				if (_pvpBuildingModel != null)
				{
					_pvpBuildingModel.Dispose();
				}
				_guiManager.openPreviousScreen();
			};
			if (_pvpBuildingModel.lastState.building.building_data.time_left_until_reward <= 0)
			{
				_battleEndPresenter.onClaim += delegate
				{
					if (!_claimed)
					{
						// A successful claim plays the reward animation from the claim button
						// position. Failures go to PvPBuildingHelper.onError.
						_pvpBuildingModel.pvpBuildingClaimRewards(delegate(RecompenseHelper recompense)
						{
							RewardBlender rewardBlender = RewardBlender.load();
							rewardBlender.showUI(_battleEndPresenter.claimButtonPosition, recompense);
						}, PvPBuildingHelper.onError);
						_claimed = true;
					}
				};
			}
		}
		else
		{
			_battleEndPresenter.show(_parameters, _battleResult, BattleEndMode.Continue, _battleEndResult);
			_battleEndPresenter.onClose += _guiManager.openPreviousScreen;
		}
	}

	protected override RecompenseHelper getBattlePrice()
	{
		string buildingType = _pvpBuildingModel.buildingType;
		// An unknown building type is logged, and the battle is priced as an empty recompense.
		if (_buildingLibrary.keys.Contains(buildingType))
		{
			return _buildingLibrary.itemById(buildingType).battle_price;
		}
		_log.LogErrorFormat("GUIEncounterMediator", "Building with id {0} not found", buildingType);
		return new RecompenseHelper();
	}

	protected override void initStatData()
	{
		base.initStatData();
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPBuiding, "battle_reason", EventFieldType.td, () => "pvp_building");
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPBuiding, "building_type", EventFieldType.td16, () => _pvpBuildingModel.buildingType);
		// Level values are read from lastState when the stat is reported, not when the field is
		// registered.
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPBuiding, "building_lvl", EventFieldType.ui16, () => _pvpBuildingModel.lastState.building.building_data.level);
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattlePvPBuiding, "fortify_lvl", EventFieldType.ui16, () => _pvpBuildingModel.lastState.building.building_data.fortify_level);
		_statDataAggregator.registerFieldValue(StatFieldsName.FieldGroups.BattleHeroStamina, "buiding_type", EventFieldType.td16, () => _pvpBuildingModel.buildingType);
	}
}
