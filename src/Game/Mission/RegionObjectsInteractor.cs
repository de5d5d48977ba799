/*
 * Routes a click on a map object to a handler for its concrete type and tracks at most one current
 * interaction, raising onInteracted when it starts and onStoppedInteract when it ends.
 * sceneObjectInteract checks the interact checker, tries the type-specific onClick overloads in
 * turn, zooms the camera for most types, snapshots the current screen and environment region, then
 * publishes the object. An interaction ends through stopInteraction, called directly, via the
 * "interact_with_zoomed_stop" event that several windows fire on close, or via "screen_ready" when
 * the screen or region has changed. Mission-based handlers go through startMissionOnServer before
 * opening their mediator or screen.
 */
namespace Game.Mission
{
  using System;

  using Common;

  using Core;

  using Data;
  using Data.GameObjects;
  using Data.Server.Mission;

  using Game.Battle;
  using Game.Cameras;
  using Game.MapObjects.Data;
  using Game.PvP.Building;
  using Game.Requirements;

  using GameGUI;
  using GameGUI.ScreenManagement;
  using GameGUI.Windows;
  using GameGUI.Windows.PVPBuilding;

  using Server;
  using Server.Auxiliary;

  public class RegionObjectsInteractor : IRegionObjectsInteractor
  {
    public event Action<MapObject> onInteracted;

    public event Action<MapObject> onStoppedInteract;

    /// <summary>
    /// Holds at most one object; a new interaction overwrites it without raising onStoppedInteract
    /// for the previous one.
    /// </summary>
    public MapObject currentInteraction { get; private set; }

    private const string LogTag = "RegionObjectsInteractor";

    public RegionObjectsInteractor(
      ISmartFactory<IPvPBuildingModel> pvpBuildingModelFactory,
      ISimpleLibrary<PvPBuildingTemplate> pvpBuildingLibrary,
      ISimpleLibrary<GOMissionTemplate> missionLibrary,
      IInteractChecker interactChecker,
      IEventDispatcher eventDispatcher,
      IScreenManager screenManager,
      ISceneObjects sceneObjects,
      IClientWithUI clientWithUI,
      ILocalization localization,
      IGameEffects gameEffects,
      IPlayerState playerState,
      IGUIManager guiManager,
      IServer server,
      ILog log)
    {
      _pvpBuildingModelFactory = pvpBuildingModelFactory;
      _pvpBuildingLibrary = pvpBuildingLibrary;
      _missionLibrary = missionLibrary;

      _eventDispatcher = eventDispatcher;
      _interactChecker = interactChecker;
      _screenManager = screenManager;
      _sceneObjects = sceneObjects;
      _clientWithUI = clientWithUI;
      _localization = localization;
      _gameEffects = gameEffects;
      _playerState = playerState;
      _guiManager = guiManager;
      _server = server;
      _log = log;

      // The dispatcher listeners take one object argument, which is why the private one-parameter
      // overloads of stopInteraction and stopPreviousInteraction exist.
      _eventDispatcher.addEventListener("interact_with_zoomed_stop", stopInteraction);
      _eventDispatcher.addEventListener("screen_ready", stopPreviousInteraction);
    }

    public bool sceneObjectInteract(MapObject data, Position4D position)
    {
      // Null input only logs an error and returns false; no state or events change.
      if(data == null)
      {
        _log.LogError(LogTag, "empty data!");
        return false;
      }

      // A veto from the checker returns false before any handler runs or the camera moves.
      if(!_interactChecker.canInteract(data.id))
      {
        _log.LogFormat(LogTag, "_interactChecker didn't allow interaction with '{0}'", data.id);
        return false;
      }

      // Because && short-circuits, the chain stops at the first tryCast that returns true; the
      // chest entry wraps its handler in a lambda so the click position reaches it.
      if(!Utils.tryCast<MapObjectPvPBuilding>(data, onClick) &&
        !Utils.tryCast<MapObjectEncounter>(data, onClick) &&
        !Utils.tryCast<MapObjectPvPShip>(data, onClick) &&
        !Utils.tryCast<MapObjectShip>(data, onClick) &&
        !Utils.tryCast<MapObjectChest>(data, casted => onClick(casted, position)) &&
        !Utils.tryCast<MapObjectWeekly>(data, onClick) &&
        !Utils.tryCast<MapObjectBoss>(data, onClick) &&
        !Utils.tryCast<MapObjectRegion>(data, onClick))
      {
        _log.LogErrorFormat(LogTag, "unknown data type '{0}' in sceneObjectInteract()", data.GetType().Name);
        return false;
      }

      // Chests and weekly objects are excluded here, so clicking them never zooms the camera.
      if(data is MapObjectPvPBuilding || data is MapObjectEncounter || data is MapObjectRegion
        || data is MapObjectPvPShip || data is MapObjectShip || data is MapObjectBoss)
      {
        _sceneObjects.playerCamera.animateChangePosition(position, 1.0f, null, TargetScreenPosition.RightZoomed);
      }

      // These snapshots are compared by stopPreviousInteraction on the next "screen_ready" event.
      _lastInteractionScreen = _guiManager.currentScreen;
      _lastEnvironmentRegion = _gameModeWatcher.instance.environmentRegion;

      // This is set only after the handler above has run, so handlers still see the previous
      // interaction here.
      currentInteraction = data;
      if(onInteracted != null)
      {
        onInteracted(data);
      }
      _log.LogFormat(LogTag, "interaction with '{0}' of '{1}' started", data.id, data.GetType().Name);

      // A chest interaction is started and stopped within this one call, so listeners receive
      // onInteracted and onStoppedInteract back to back, and true is still returned.
      if(data is MapObjectChest)
        stopInteraction();
      return true;
    }

    private void stopInteraction(object dummy)
    {
      stopInteraction();
    }

    public void stopInteraction()
    {
      if(currentInteraction == null)
        return;

      // Cleared before raising the event, so a listener that calls stopInteraction again returns
      // early and every listener sees no current interaction.
      var temp = currentInteraction;
      currentInteraction = null;

      if(onStoppedInteract != null)
      {
        onStoppedInteract(temp);
      }

      _log.LogFormat(LogTag, "interaction with '{0}' stopped", temp.id);
    }

    private void stopPreviousInteraction(object dummy)
    {
      IGUIScreen guiScreen = _guiManager.currentScreen;

      // Only a switch between GlobalMapScreen and RegionScreen counts here: last RegionScreen and
      // now GlobalMapScreen gives true, while two RegionScreens give false and rely on the region
      // comparison below.
      bool isChangedScreenType = 
        (guiScreen is GlobalMapScreen && _lastInteractionScreen is RegionScreen) ||
        (guiScreen is RegionScreen && _lastInteractionScreen is GlobalMapScreen);

      if(isChangedScreenType || _gameModeWatcher.instance.environmentRegion != _lastEnvironmentRegion)
        stopInteraction();
    }

    private void onClick(MapObjectPvPBuilding data)
    {
      // A locked building fills the window from its template alone, without a server request.
      if(data.state == MapObjectPvPBuilding.State.Locked)
      {
        PvPBuildingTemplate template = _pvpBuildingLibrary.itemById(data.id);
        var window = _guiManager.loadWindow<PVPBuildingWindow>();
        // Closing the window fires the stop event so the zoomed interaction ends with it.
        window.onClosing += _ => _eventDispatcher.executeEventImmediately("interact_with_zoomed_stop");

        // If the template names an inheritor, that id is used for the object id and title;
        // otherwise the map object's own id is used.
        string id = string.IsNullOrEmpty(template.inheritor) ? data.id : template.inheritor;
        var key = string.Empty;
        // Looks for a template whose inheritor is this building; when found, its level requirement
        // is shown instead of this template's.
        var fashionTemplate = _pvpBuildingLibrary.find(buildingTemplate => buildingTemplate.inheritor == data.id, out key);

        window.buildingId = data.id;
        window.buildingObjectId = id;
        window.ownerProfileVisible = false;
        window.setTitle(id);
        window.setTroopList(GOHeroUnknown.getThree());

        window.setRewards(template.rewards, null);
        window.progressValue = 0;
        window.progressBarText = TimeFormatter.formatTimeLong(template.rewards_duration);

        var description = string.Format(_localization.localizedOrKey("dialog/general/button/unlock_level"),
        fashionTemplate == null ? RequirementsHelper.level(template.requirements) : RequirementsHelper.level(fashionTemplate.requirements));

        window.lockMe(description, LockReason.Requirement);
        window.show();
        return;
      }

      // The unlocked path asks the model for a preview first; success and error both open the same
      // window with a presenter.
      IPvPBuildingModel buildingModel = _pvpBuildingModelFactory.create() as IPvPBuildingModel;
      buildingModel.buildingType = data.id;

      buildingModel.pvpBuildingPreview(() =>
        {
          var window = _guiManager.loadWindow<PVPBuildingWindow>();
          var presenter = IoCUtility.instantiateWithDependencies<PvPBuildingPresenter>(TheGame.ioc, window, buildingModel);
          window.presenter = presenter;
          window.onShow += _ => presenter.updatePreviewPage();
          window.show();
          return;
        },
        error =>
        {
          // On error, the last state's building data is marked closed when the whole chain is
          // non-null, before the window is built from the model.
          PvPBuildingWrapper state = buildingModel.lastState;
          if(state != null && state.building != null && state.building.building_data != null)
          {
            state.building.building_data.closed = true;
          }
          var window = _guiManager.loadWindow<PVPBuildingWindow>();
          var presenter = IoCUtility.instantiateWithDependencies<PvPBuildingPresenter>(TheGame.ioc, window, buildingModel);
          window.presenter = presenter;
          window.onShow += _ => presenter.updatePreviewPage();
          window.show();
          _log.LogErrorFormat(LogTag, error);
        }
      );
    }

    private void onClick(MapObjectEncounter data)
    {
      // A non-active encounter only shows its presenter; an active one must have its mission
      // started before the mediator is created.
      if(data.state != MapObjectEncounter.State.Active)
      {
        var window = IoCHelper.instantiate<EncounterPresenter>();
        window.init(data);
      }
      else
      {
        startMissionOnServer(data.parentId, data.id, () => IoCUtility.instantiateWithDependencies<GUIEncounterMediator>(TheGame.ioc, data.id, new BattleFlowParameters()));
      }
    }

    private void onClick(MapObjectPvPShip data)
    {
      var m = IoCHelper.instantiate<GUIPvPShipBattleMediator>();
      m.initBattle(data.shipData, data.parentId, new BattleFlowParameters());
    }

    private void onClick(MapObjectShip data)
    {
      var m = IoCHelper.instantiate<GUIShipMediator>();
      m.initBattle(BattleType.PvPShip, data.parentId, data.id, new BattleFlowParameters());
    }

    /// <summary>
    /// Resolved lazily on first .instance access; sceneObjectInteract and stopPreviousInteraction
    /// read its environment region.
    /// </summary>
    private readonly LazyInjection<IGameModeWatcher> _gameModeWatcher = new LazyInjection<IGameModeWatcher>();

    private void onClick(MapObjectChest data, Position4D position)
    {
      // Sends an "open" action for the chest under its parent mission; no camera zoom or window is
      // involved.
      var messageData = new SMMissionAction(data.parentId, data.id, "open");
      _server.sendMessage(messageData, 
        (command, message) =>
        {
          // The reward is shown only when no window is open or the top one is the GameplayWindow;
          // otherwise the response is ignored.
          if(_guiManager.currentWindow != null && !(_guiManager.currentWindow is GameplayWindow))
            return;

          var reward = ServerMessageUtility.rewardFromUser(message);
          // The reward appears above the clicked point, offset by 10 on the second component.
          var rewardPos = position + new Position4D(0.0f, 10.0f, 0.0f);
          RewardBlender.load().showWorld(rewardPos.toVector(), reward);
        },
        s => 
        {},
        true);
    }

    private void onClick(MapObjectWeekly data)
    {
      // Unlike encounters, an unlocked weekly object opens its mediator directly without a server
      // mission start.
      if(data.state == MapObjectWeekly.State.Locked)
      {
        var window = IoCHelper.instantiate<WeeklyPresenter>();
        window.init(data);
      }
      else
      {
        IoCUtility.instantiateWithDependencies<GUIWeeklyMediator>(TheGame.ioc, data, new BattleFlowParameters());
      }
    }

    private void onClick(MapObjectBoss data)
    {
      var m = IoCHelper.instantiate<GUIBossMediator>();
      m.initBattle(data.eventId, new BattleFlowParameters());
    }

    private readonly ISmartFactory<IPvPBuildingModel> _pvpBuildingModelFactory;
    private readonly ISimpleLibrary<PvPBuildingTemplate> _pvpBuildingLibrary;
    private readonly ISimpleLibrary<GOMissionTemplate> _missionLibrary;

    private readonly IEventDispatcher _eventDispatcher;
    private readonly IInteractChecker _interactChecker;
    private readonly IScreenManager _screenManager;
    private readonly ISceneObjects _sceneObjects;
    private readonly IClientWithUI _clientWithUI;
    private readonly ILocalization _localization;
    private readonly IGameEffects _gameEffects;
    private readonly IPlayerState _playerState;
    private readonly IGUIManager _guiManager;
    private readonly IServer _server;
    private readonly ILog _log;

    /// <summary>
    /// Screen and environment region recorded at the last successful interaction, used to decide
    /// when to stop it.
    /// </summary>
    private IGUIScreen _lastInteractionScreen;
    private string _lastEnvironmentRegion;

    private void onClick(MapObjectRegion data)
    {
      var regionMissionId = data.id;

      var window = _guiManager.loadWindow<RegionInfoWindow>();

      // Records whether OK was pressed so closing the window afterwards does not fire the stop
      // event.
      bool entered = false;
      window.onOk += () =>
        {
          entered = true;
        };

      window.onOk += () =>
        {
          // After the mission is confirmed, a fader runs and its completion switches to the screen
          // named by the region mission id.
          startMissionOnServer(data.parentId, regionMissionId, () =>
            {
              _gameEffects.showFader(false, null, () =>
                {
                  _screenManager.setScreen(regionMissionId);
                });
            });
        };

      window.onClosed += _ =>
        {
          if(!entered)
          {
            // Closing without confirming ends the zoomed interaction.
            _eventDispatcher.executeEventImmediately("interact_with_zoomed_stop");
          }
        };

      window.show(data);
    }

    private void startMissionOnServer(string parentMissionid, string missionId, Action onReady)
    {
      // Without a parent mission there is nothing to start on the server, so onReady runs at once.
      if(string.IsNullOrEmpty(parentMissionid))
      {
        onReady();
        return;
      }

      var missions = _playerState.state.missions.active;
      // A null active-mission map counts as not active; a mission already active skips the
      // request.
      if(missions != null && missions.ContainsKey(missionId))
      {
        onReady();
        return;
      }

      var data = new SMMissionStart(parentMissionid, missionId);

      // The request blocks the UI; on error a message box is shown and onReady is never called.
      _clientWithUI.sendWithUIBlock(data,
        (_, __) => onReady(),
        MessageBoxWindow.showError, true);
    }
  }
}
