/*
 * A Unity component that ties a region screen, or the global map, to data from a region model. It
 * creates a clickable label for each map object and sends clicks to an interactor. Start builds
 * two caches: static scene objects keyed by name, and pooled items created inside ObjectsPool
 * containers. It then subscribes to model updates, so onObjectUpdated can refresh the matching
 * representation. Outside the global map it restores the camera and saves camera and pooled-item
 * state on a repeating timer, on quit, after interactions and in OnDestroy. It also drives the
 * chat and clan war buttons through event dispatcher events.
 */
using System;
using System.Collections.Generic;
using Core;
using static Data.GameObjects.GOPlayerExtension;
using Game.MapObjects;
using GameGUI;
using GameGUI.Notification;
using GameGUI.ScreenManagement;
using UnityEngine;
using Data;
using Data.GameObjects;
using Game.MapObjects.Data;
using Game.MapObjects.Labels;
using Common;
using Game.Cameras;
using GameGUI.Windows;
using Game.Chat;
using Game.Clan.ClanWar;
using GameGUI.Chat;
using GameGUI.Windows.Chat;
using Platform;
using Platform.App;
using Label = Game.MapObjects.Labels.Label;
using PvPShip = Game.MapObjects.Labels.PvPShip;

namespace Game.Mission
{
    public class RegionPresenter : MonoBehaviour
    {
        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<ITimer> _timer = new LazyInjection<ITimer>();
        private readonly LazyInjection<IGUIManager> _guiManager = new LazyInjection<IGUIManager>();
        private readonly LazyInjection<ISceneObjects> _sceneObjects = new LazyInjection<ISceneObjects>();
        private readonly LazyInjection<IMissionHelper> _missionHelper = new LazyInjection<IMissionHelper>();
        private readonly LazyInjection<IScreenManager> _screenManager = new LazyInjection<IScreenManager>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        private readonly LazyInjection<IChestsController> _chestController = new LazyInjection<IChestsController>();
        private readonly LazyInjection<IApplicationBehaviour> _applicationBehaviour = new LazyInjection<IApplicationBehaviour>();
        private readonly LazyInjection<IRegionObjectsInteractor> _regionObjectsInteractor = new LazyInjection<IRegionObjectsInteractor>();

        private const string LogTag = "RegionPresenter";
        /// <summary>
        /// Period for the repeating save task created in Start: 20 * 1000 = 20000 timer units.
        /// </summary>
        private const int SAVE_STATE_INTERVAL = 20 * 1000;

        public string regionId {get; private set;}
        public string regionMissionId {get; private set;}

        [SerializeField]
        private Boss _bossLabelPrefab;
        [SerializeField]
        private Chest _chestLabelPrefab;
        [SerializeField]
        private Ship _shipLabelPrefab;
        [SerializeField]
        private PvPShip _pvpShipLabelPrefab;
        [SerializeField]
        private Encounter _encounterLabelPrefab;
        [SerializeField]
        private PvPBuilding _pvpBuildingLabelPrefab;
        [SerializeField]
        private Weekly _weeklyLabelPrefab;
        [SerializeField]
        private Region _regionLabelPrefab;
        [SerializeField]
        private GameObject _lockedRegionText;
        [SerializeField]
        private ChatButton _chatBtn;
        [SerializeField]
        private ClanWarButton _clanWarBtn;

        private RegionScreen _missionView;
        private IRegionModel _regionModel;
        /// <summary>
        /// Static scene objects that were active after their first update, keyed by scene object
        /// name; each representation drops its own entry through its onRemove callback.
        /// </summary>
        private Dictionary<string, SceneObjectRepresentation> _staticObjectsCache = new Dictionary<string, SceneObjectRepresentation>();
        /// <summary>
        /// Pooled item representations keyed by the pooled data id, not by the name of the pool
        /// they live in.
        /// </summary>
        private Dictionary<string, PoolObjectRepresentation> _poolObjectsCache = new Dictionary<string, PoolObjectRepresentation>();
        /// <summary>
        /// Pool containers keyed by the pool object's name, so onObjectUpdated can rebuild a pool's
        /// items when that pool's data changes.
        /// </summary>
        private Dictionary<string, ObjectsPool> _poolCache = new Dictionary<string, ObjectsPool>();
        private ITimerTask _savingState;
        /// <summary>
        /// Number of async responses still awaited before the ship battle screen opens; while above
        /// zero, further attack clicks are ignored.
        /// </summary>
        private int _clanWarStartCounter = 0;

        /// <summary>
        /// The mission id is the screen object's name, and the region id is derived from it. The
        /// model is initialised with the mission id before initSceneObjects and initPoolObjects
        /// read any objects from it.
        /// </summary>
        void Start()
        {
            _missionView = SceneUtils.objectOfType<RegionScreen>();
            _regionModel = TheGame.ioc.getClass<ISmartFactory<IRegionModel>>().create() as IRegionModel;
            regionMissionId = _missionView.name;
            var playerState = TheGame.ioc.getClass<IPlayerState>();
            regionId = _regionModel.toRegionId(regionMissionId);
            _regionModel.init(regionMissionId);
            var isOpened = playerState.state.regions.regionOpened(regionId);
            var globalMap = _missionView as GlobalMapScreen;
            if (null != globalMap)
            {
                // A null opened list counts as zero opened regions.
                int regionsCnt = playerState.state.regions.opened == null ? 0 : playerState.state.regions.opened.Count;
                globalMap.setOpenedRegionCount(regionsCnt);
            }
            
            // The global map always shows its objects, and a region screen only when the player
            // has opened it. Otherwise the FSATURATE shader keyword is enabled and the locked text
            // is shown; OnDestroy disables the keyword again.
            if (null != globalMap || isOpened)
            {
                initSceneObjects();
                initPoolObjects();
                _regionModel.onObjectUpdated += onObjectUpdated;
            }
            else
            {
                Shader.EnableKeyword("FSATURATE");
                _lockedRegionText.SetActive(true);
            }

            // Only an opened region is recorded as the player's current mission.
            if (isOpened)
                _regionModel.savePlayerCurrentMission();

            // Camera restore and periodic saving apply to region screens only, never to the global
            // map.
            if (null == globalMap)
            {
                //load player's state
                loadPlayerState();
                //save every N sec
                _savingState = _timer.instance.create(SAVE_STATE_INTERVAL, true, _ => savePlayerAndPoolsState());
                _applicationBehaviour.instance.onQuit += savePlayerAndPoolsState;
            }

            TheGame.ioc.getClass<IGUINotificationAggregator>().removeNotification(NotificationType.RegionNew, regionId);

            _eventDispatcher.instance.executeEvent("mission_loaded", regionMissionId);

            // Removing the handler before adding it keeps exactly one subscription even if it was
            // already attached.
            _chatBtn.onChatClick -= openChat;
            _chatBtn.onChatClick += openChat;
            _chatBtn.gameObject.notifyMeAbout(NotificationType.Chat);

            _clanWarBtn.onAttack -= openShipBattleScreen;
            _clanWarBtn.onAttack += openShipBattleScreen;
            _clanWarBtn.gameObject.notifyMeAbout(NotificationType.ClanWar);

            // If the player already meets the chat level requirement, the button is enabled right
            // away rather than waiting for the chat_enabled event.
            _eventDispatcher.instance.addEventListener("change_chatRooms_visible", updateChatButtonState);
            _eventDispatcher.instance.addEventListener("chat_enabled", chatButtonEnabled);
            if (playerState.state.level >= ChatHelper.chatData.req_level)
            {
                chatButtonEnabled(null);
            }

            // Requests the current clan war state now; later changes arrive through
            // clan_war_state_change and updateClanWarButtonVisible.
            _eventDispatcher.instance.executeEventImmediately("clan_war_get_state", null);
            _eventDispatcher.instance.addEventListener("clan_war_state_change", updateClanWarButtonVisible);
        }

        /// <summary>
        /// Unhooks the model, quit and dispatcher listeners added in Start. It then does a final
        /// save and pushes the saved mission parameters before removing the timer task.
        /// Unsubscribing a handler that was never added, as on a locked region, has no effect in
        /// C#.
        /// </summary>
        void OnDestroy()
        {
            _regionModel.onObjectUpdated -= onObjectUpdated;
            _applicationBehaviour.instance.onQuit -= savePlayerAndPoolsState;

            _eventDispatcher.instance.removeEventListener("clan_war_state_change", updateClanWarButtonVisible);
            _eventDispatcher.instance.removeEventListener("change_chatRooms_visible", updateChatButtonState);
            _eventDispatcher.instance.removeEventListener("chat_enabled", chatButtonEnabled);

            savePlayerAndPoolsState();
            _regionModel.pushSavedMissionParameters();
            _timer.instance.remove(_savingState);
            Shader.DisableKeyword("FSATURATE");
        }

        /// <summary>
        /// For each scene object on the screen, model data is looked up by the object's name; a
        /// missing entry is logged and skipped. A label and representation are created and the data
        /// applied, and only objects still active after that update are cached and made clickable.
        /// </summary>
        private void initSceneObjects()
        {
            _staticObjectsCache = new Dictionary<string, SceneObjectRepresentation>();
            foreach (var sceneObject in _missionView.sceneObjects)
            {
                var objectName = sceneObject.name;
                var data = _regionModel.getObject(objectName);
                if (null == data)
                {
                    _log.instance.LogErrorFormat(LogTag, "no data for scene object with name '{0}'", objectName);
                    continue;
                }

                var objectRepresentation = new SceneObjectRepresentation(sceneObject, createLabel(sceneObject, data), () => _staticObjectsCache.Remove(objectName));
                objectRepresentation.update(data);

                if (objectRepresentation.active)
                {
                    // Tapping the 3D object goes through the same path as tapping its label.
                    sceneObject.onClick += () => sceneObjectTouched(objectRepresentation.label);
                    _staticObjectsCache.Add(objectName, objectRepresentation);
                }
            }
        }

        /// <summary>
        /// Each pool container's name is looked up as a MapObject whose pooled items
        /// updatePoolContainer turns into entries of _poolObjectsCache. The container is cached
        /// even when its pooled type is unknown.
        /// </summary>
        private void initPoolObjects()
        {
            _poolObjectsCache = new Dictionary<string, RegionPresenter.PoolObjectRepresentation>();
            _poolCache = new Dictionary<string, ObjectsPool>();
            foreach (var poolObject in _missionView.sceneObjectsPool)
            {
                var objectName = poolObject.name;
                MapObject data = null;

                data = _regionModel.getObject(objectName); 

                if (null == data)
                {
                    _log.instance.LogErrorFormat(LogTag, "no data for pool object '{0}'", objectName);
                    continue;
                }

                updatePoolContainer(poolObject, data);
                _poolCache.Add(objectName, poolObject);
            }
        }

        /// <summary>
        /// Public entry for interacting with a named object. Unlike sceneObjectTouched, there is no
        /// screen-range check. It needs both model data and a cached representation, passes that
        /// representation's world position to the interactor, then saves state.
        /// </summary>
        public void interact(string objectName)
        {
            var data = _regionModel.getObject(objectName);
            if (null == data)
            {
                _log.instance.LogErrorFormat(LogTag, "no data exists for object with name '{0}' when tried to interact", objectName);
                return;
            }

            var representation = representationByObjectName(objectName);
            if (null == representation)
                return;

            _regionObjectsInteractor.instance.sceneObjectInteract(data, representation.position);

            savePlayerAndPoolsState();
        }


        #region Chat
        private void openChat()
        {
            var chat = IoCHelper.instantiate<ChatPresenter>();
            chat.showChat();
        }

        /// <summary>
        /// obj is unboxed to bool, so any other argument throws; chatButtonEnabled passes the
        /// result of isAnyRooms(). Nothing happens until the button is active, and
        /// interface_refresh is raised only when tryChangeChatState reports a change.
        /// </summary>
        private void updateChatButtonState(object obj)
        {
            if(_chatBtn.isActive)
            {
                var pvtOnly = (bool)obj;
                var shouldUpdateButton = _chatBtn.tryChangeChatState(pvtOnly);
                if (shouldUpdateButton)
                {
                    _eventDispatcher.instance.executeEventImmediately("interface_refresh", true);
                }
            }
            
        }

        /// <summary>
        /// Marks the button active before calling updateChatButtonState, whose isActive check would
        /// otherwise skip the update.
        /// </summary>
        private void chatButtonEnabled(object obj)
        {
            _chatBtn.isActive = true;
            _chatBtn.gameObject.SetActive(true);

            var chatModel = TheGame.ioc.getClass<IChatModel>();

            updateChatButtonState(chatModel.isAnyRooms());
        }
        #endregion

        #region ClanWar
        /// <summary>
        /// Clicks are ignored unless the clan is at war and no request is pending. Two async
        /// results are awaited, clan data through onClanDataReceived and user records for every
        /// player uid, and each one calls clanWarDataReceived. The counter is set before either
        /// request, so a callback that returns synchronously is still counted.
        /// </summary>
        private void openShipBattleScreen()
        {
            var clanWarModel = TheGame.ioc.getClass<IClanWarModel>();

            if (!clanWarModel.isClanInWar)
            {
                return;
            }

            if (_clanWarStartCounter > 0)
            {
                return;
            }

            _clanWarStartCounter = 2; // server request
            clanWarModel.onClanDataReceived -= clanWarDataReceived;
            clanWarModel.onClanDataReceived += clanWarDataReceived;

            var playersData = clanWarModel.getPlayersData();
            var playersUids = new List<string>(playersData.Keys);
            clanWarModel.getClanData();
            // The uid list is taken from the keys of getPlayersData(); an empty dictionary sends
            // an empty array.
            TheGame.ioc.getClass<IUsersLibrary>().getUsers(playersUids.ToArray(), clanWarDataReceived);
        }

        /// <summary>
        /// Worked trace: the counter starts at 2, the first response lowers it to 1, and the second
        /// lowers it to 0. At zero it unsubscribes and opens ShipBattle.
        /// </summary>
        private void clanWarDataReceived()
        {
            _clanWarStartCounter--;
            if (_clanWarStartCounter == 0)
            {
                var clanWarModel = TheGame.ioc.getClass<IClanWarModel>();
                clanWarModel.onClanDataReceived -= clanWarDataReceived;

                _guiManager.instance.openScreen<ShipBattle>(String.Empty);
            }
        }

        /// <summary>
        /// obj is an object array. Element [0] is a bool that decides visibility; when true, [1] to
        /// [4] go to updateState as bool, int, int, bool and [5] is the enemy clan id. The name
        /// lambda returns the clan's name from player state, or the raw id when no info exists for
        /// it.
        /// </summary>
        private void updateClanWarButtonVisible(object obj)
        {
            var data = obj as object[];

            if (!(bool)data[0])
            {
                // Visibility goes through SceneObjects.ClanWarButton, while state updates go to
                // the serialized _clanWarBtn.
                SceneObjects.ClanWarButton.isActive = false;
            }
            else
            {
                SceneObjects.ClanWarButton.isActive = true;

                var enemyClanId = data[5] as string;

                _clanWarBtn.updateState((bool)data[1], (int)data[2], (int)data[3], (bool)data[4],
                    () => {
                        var playerState = TheGame.ioc.getClass<IPlayerState>();
                        if (playerState.state.clans_info.ContainsKey(enemyClanId))
                            return playerState.state.clans_info[enemyClanId].name;
                        return enemyClanId;
                    });
            }

            _eventDispatcher.instance.executeEventImmediately("interface_refresh", true);
        }
        #endregion
        
        #region Private
        /// <summary>
        /// Tries the casts in order and instantiates the prefab for the first match, so when a data
        /// object matches more than one type, the earlier line wins. On no match it logs and
        /// returns a null label. Representations tolerate a null label in update.
        /// </summary>
        private Label createLabel(SceneObject sceneObject, MapObject data)
        {
            Label label = null;
            var success = 
                Utils.tryCast<MapObjectPvPBuilding>(data, x => label = Instantiate(_pvpBuildingLabelPrefab)) ||
                Utils.tryCast<MapObjectEncounter>(data, x => label = Instantiate(_encounterLabelPrefab)) ||
                Utils.tryCast<MapObjectChest>(data, x => label = Instantiate(_chestLabelPrefab)) ||
                Utils.tryCast<MapObjectPvPShip>(data, x => label = Instantiate(_pvpShipLabelPrefab)) ||
                Utils.tryCast<MapObjectShip>(data, x => label = Instantiate(_shipLabelPrefab)) ||
                Utils.tryCast<MapObjectBoss>(data, x => label = Instantiate(_bossLabelPrefab)) ||
                Utils.tryCast<MapObjectRegion>(data, x => label = Instantiate(_regionLabelPrefab)) ||
                Utils.tryCast<MapObjectWeekly>(data, x => label = Instantiate(_weeklyLabelPrefab)) 
               ;

            if (!success)
            {
                _log.instance.LogErrorFormat(LogTag, "unknown data type '{0}' in createLabel()", data.GetType().Name);
                return label;
            }


            label.name = sceneObject.name;
            // Labels are parented under the shared labels container, not under the scene object.
            label.transform.SetParent((Transform)SceneObjects.LabelsContainer.instance);
            label.transform.localScale = Vector3.one;
            // Initial local position far to the side (x = -20000), set before init links the label
            // to its scene object.
            label.transform.localPosition = new Vector3(-20000, 0, 0);
            label.init(sceneObject);
            // A label click passes the label itself, whose name was set to the scene object name,
            // so sceneObjectTouched can look up the data.
            label.onClick += sceneObjectTouched;
            label.onVisibleChange += () =>
            {
                _eventDispatcher.instance.executeEvent("otherui_refreshed", null);
            };
            return label;
        }

        /// <summary>
        /// For chests, the chest controller is refreshed with the mission found for the pool's id
        /// before items are built. Each branch gives the rule for creating new items: chests when
        /// Active, ships and PvP ships when Active or Locked. Unknown pooled types are logged and
        /// skipped.
        /// </summary>
        private void updatePoolContainer(ObjectsPool poolObject, MapObject objectData)
        {
            if (objectData is MapObjectPooled<MapObjectChest>)
            {
                var mission = _missionHelper.instance.getMission(objectData.id);
                _chestController.instance.updateChestsData(objectData as MapObjectPooled<MapObjectChest>, regionMissionId, mission);
                updatePoolContainerGeneric(poolObject, objectData, (MapObjectChest data) => data.state == MapObjectChest.State.Active);
            } else
            if (objectData is MapObjectPooled<MapObjectShip>)
            {
                updatePoolContainerGeneric(poolObject, objectData, (MapObjectShip data) => data.state == MapObjectShip.State.Active || data.state == MapObjectShip.State.Locked);
            } else
            if (objectData is MapObjectPooled<MapObjectPvPShip>)
            {
                updatePoolContainerGeneric(poolObject, objectData, (MapObjectPvPShip data) => data.state == MapObjectShip.State.Active || data.state == MapObjectShip.State.Locked);
            }
            else
            {
                _log.instance.LogErrorFormat(LogTag, "unknown pooled type for pool object '{0}'", poolObject.gameObject.name);
            }
        }

        /// <summary>
        /// An uncached item is created only if visible; an item already cached is always updated,
        /// letting PoolObjectRepresentation.update remove it when its state no longer fits. Trace:
        /// a chest id that is uncached and Active is created, cached, updated and saved. When it
        /// later comes back Finished, update removes it, and onRemove drops it from the cache.
        /// </summary>
        void updatePoolContainerGeneric<T>(ObjectsPool objectsPool, MapObject objectData, Func<T, bool> visible) where T : MapObject
        {
            foreach (var data in ((MapObjectPooled<T>)objectData).pooled)
            {
                PoolObjectRepresentation pooledItem;
                var objectName = data.id;
                
                //create
                if (!_poolObjectsCache.TryGetValue(objectName, out pooledItem))
                {
                    // A hidden item with no representation yet gets none created.
                    if (!visible(data)) 
                        continue;

                    //create from pool
                    pooledItem = new PoolObjectRepresentation(_regionModel, objectName, (sceneObject) => createLabel(sceneObject, data), objectsPool, () => _poolObjectsCache.Remove(objectName));

                    //UX: touching actable item instance should have the same behaviour as touching unactivated item instance 
                    if (null != pooledItem.sceneObject && null != pooledItem.label)
                    {
                        // Tapping a pooled scene object forwards to its label's pointer click.
                        pooledItem.sceneObject.onClick += () => pooledItem.label.OnPointerClick(null);
                    }
                    _poolObjectsCache.Add(objectName, pooledItem);
                }
                //update 
                pooledItem.update(data);
                pooledItem.save();
            }
        }

        /// <summary>
        /// The name is checked first against cached representations, silently, since pool names are
        /// not stored there. It is then checked against pool containers, and names found in neither
        /// are ignored.
        /// </summary>
        void onObjectUpdated(string objectName)
        {
            var representation = representationByObjectName(objectName, true);
            if (null != representation)
            {
                representation.update(_regionModel.getObject(objectName));
                return;
            }

            if (_poolCache.ContainsKey(objectName))
            {
                updatePoolContainer(_poolCache[objectName], _regionModel.getObject(objectName));
                return;
            }
        }

        /// <summary>
        /// Uses the same lookups as interact. When the label is outside screen range, the camera is
        /// animated to the object over 1.0 and centres it, instead of interacting.
        /// </summary>
        private void sceneObjectTouched(Label label)
        {
            if (null == label)
            {
                _log.instance.LogError(LogTag, "tried to interact with some object '{0}' with no label!", false);
                return;
            }
            var objectName = label.name;
            var data = _regionModel.getObject(objectName);
            if (null == data)
            {
                _log.instance.LogErrorFormat(LogTag, "no data exists for object with name '{0}' when tried to interact", objectName);
                return;
            }

            var representation = representationByObjectName(objectName);
            if (null == representation)
                return;

            if (label.isInScreenRange)
            {
                _regionObjectsInteractor.instance.sceneObjectInteract(data, representation.position);
                savePlayerAndPoolsState();
            }
            else
            {
                _sceneObjects.instance.playerCamera.animateChangePosition(representation.position, 1.0f, null, TargetScreenPosition.Center);
            }
        }

        /// <summary>
        /// Does nothing without a current screen or player camera. Otherwise it stores the camera
        /// position locally as MissionExtra and saves every cached pooled item; inactive items
        /// return early inside save().
        /// </summary>
        void savePlayerAndPoolsState()
        {
            if (null == _guiManager.instance.currentScreen || null == _sceneObjects.instance.playerCamera)
                return;

            _regionModel.saveCurrentMissionParametersLocal(new MissionExtra { cameraPosition = _sceneObjects.instance.playerCamera.getPosition() });

            foreach (var poolObject in _poolObjectsCache)
            {
                poolObject.Value.save();
            }
        }

        /// <summary>
        /// Restores the camera only when both a player camera and a saved MissionExtra exist.
        /// </summary>
        void loadPlayerState()
        {
            if (_sceneObjects.instance.playerCamera != null)
            {
                MissionExtra state = _regionModel.getPlayerState();

                if (null != state)
                {
                    _sceneObjects.instance.playerCamera.setPosition(state.cameraPosition);
                }
            }
        }

        #region static objects
        /// <summary>
        /// Pairs a scene object with its label. active means the scene object exists and its
        /// GameObject is activeSelf. update pushes the same data to both. remove runs only while
        /// active: it invokes onRemove to drop the cache entry, then destroys the label through
        /// disableDestroy.
        /// </summary>
        class SceneObjectRepresentation
        {
            public SceneObjectRepresentation(SceneObject sceneObject, Label label, Action _onRemove)
            {
                this.sceneObject = sceneObject;
                this.label = label;
                this._onRemove = _onRemove;
            }

            public bool active { get { return null != sceneObject && sceneObject.gameObject.activeSelf; } }

            public SceneObject sceneObject;
            public Label label;
            protected Action _onRemove;

            /// <summary>
            /// World position of the scene object, cast to Position4D; this is what the interactor
            /// and camera receive.
            /// </summary>
            public Position4D position { get { return (Position4D)sceneObject.transform.position; } }

            public virtual void update(MapObject data)
            {
                if (null == sceneObject) return;
                sceneObject.update(data);
                if (null != label)
                {
                    label.update(data);
                }
            }

            public virtual void remove()
            {
                if (false == active) return;
                if (null != _onRemove)
                    _onRemove();

                SceneUtils.disableDestroy(ref label);
            }
        }

        /// <summary>
        /// Creates its scene object inside the pool container from the model's pool data, and
        /// builds a label only when that succeeds. update removes the item when a chest is Finished
        /// or Waited, or a ship or PvP ship is in any state other than Idle or Active. save writes
        /// the scene object's save data to the model under the object's name.
        /// </summary>
        class PoolObjectRepresentation : SceneObjectRepresentation
        {
            public PoolObjectRepresentation(IRegionModel _regionModel, string objectName, Func<SceneObject, Label> getLabel, ObjectsPool _container, Action onRemove) : base(null, null, onRemove)
            {
                this._container = _container;
                this._regionModel = _regionModel;
                var poolData = _regionModel.getPoolData(objectName);
                sceneObject = _container.addSceneObject(objectName, poolData);
                if (null != sceneObject)
                {
                    label = getLabel(sceneObject);
                }
            }

            readonly ObjectsPool _container;
            private readonly IRegionModel _regionModel;

            public ObjectsPool objectPool
            {
                get
                {
                    return _container;
                }
            }

            public override void update(MapObject data)
            {
                base.update(data);
                var chestData = data as MapObjectChest;
                if (null != chestData)
                {
                    if (chestData.state == MapObjectChest.State.Finished || chestData.state == MapObjectChest.State.Waited)
                    {
                        remove();
                        return;
                    }
                }

                var shipData = data as MapObjectShip;
                if(null != shipData)
                {
                    if (shipData.state != MapObjectShip.State.Idle && shipData.state != MapObjectShip.State.Active)
                    {
                        remove();
                        return;
                    }
                }

                var pvpShipData = data as MapObjectPvPShip;
                if (null != pvpShipData)
                {
                    if (pvpShipData.state != MapObjectShip.State.Active && pvpShipData.state != MapObjectShip.State.Idle)
                    {
                        remove();
                        return;
                    }
                }
            }

            public void save()
            {
                // Removed or missing items are not saved.
                if (false == active) return;
                var poolObjectData = sceneObject.getSaveData();
                if (null == poolObjectData)
                {
                    TheGame.ioc.getClass<ILog>().LogErrorFormat(LogTag, "couldn't getSaveData() for '{0}'", sceneObject.name);
                    return;
                }
                _regionModel.saveObjectData(sceneObject.name, poolObjectData);
            }

            /// <summary>
            /// Frees the item in the container first, then base.remove drops the cache entry and
            /// destroys the label.
            /// </summary>
            public override void remove()
            {
                if (false == active) return;

                _container.removeFromPool(sceneObject.name);

                base.remove();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The static cache takes precedence over the pool cache when both hold the name. It
        /// returns null when neither does, and logs that case unless silent is set.
        /// </summary>
        SceneObjectRepresentation representationByObjectName(string objectName, bool silent=false)
        {
            SceneObjectRepresentation representation = null;
            if (_staticObjectsCache.ContainsKey(objectName))
                representation = _staticObjectsCache[objectName];
            else if (_poolObjectsCache.ContainsKey(objectName))
                representation = _poolObjectsCache[objectName];
            else if(!silent)
                _log.instance.LogErrorFormat(LogTag, "couldn't find object by name '{0}'", objectName);

            return representation;
        }
    }
}
