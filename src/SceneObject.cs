/*
 * Implements a clickable map object that holds its MapObject data, works out where its label is
 * anchored, builds save data for ships and chests, and animates a copy of a chest once the chest
 * is finished. Objects that carry a ShipAgent subscribe to the shared region interactor. They stop
 * when an interaction names a PvP ship whose id equals the object's name, and they resume on any
 * stopped-interaction event. OnDestroy removes those handlers. Clicks are ignored while dragging
 * and for ships that are not active.
 */
using System;
using UnityEngine;
using Core;
using UnityEngine.EventSystems;
using Game.MapObjects.Data;
using Common;
using GameGUI;
using Game.Mission;
using Platform;

public class SceneObject : GlobalMapInputRedirect, IPointerClickHandler
{
    /// <summary>
    /// Upward offsets in world units that are added to the y of the label anchor.
    /// </summary>
    public const int ClanShipOffset = 8;
    public const int MatchPointOffset = 18;
    
    private static LazyInjection<IRegionObjectsInteractor> _regionInteractor = new LazyInjection<IRegionObjectsInteractor>();

    /// <summary>
    /// Stays null until update receives one of the fixed-position data types. Once set it is never
    /// cleared, so later movement or new data leaves the anchor where it is.
    /// </summary>
    private Vector3? _constantPosition = null;

    private MapObject _data;
    private Transform _particle;

    public bool isClanShip { get; set; }
    public bool isMatchPoint { get; set; }

    public event Action onClick;

    /// <summary>
    /// Checks run in order: frozen position, clan-ship flag, match-point flag, then data type. For
    /// example, at (10, 0, 5) a clan ship anchors at (10, 8, 5) and a match point at (10, 18, 5).
    /// Chests and ships reuse ClanShipOffset.
    /// </summary>
    public Vector3 labelAnchorPosition
    {
        get
        {
            if (_constantPosition != null)
            {
                return _constantPosition.Value;
            }

            if (isClanShip)
            {
                var pos = transform.position;
                return new Vector3(pos.x, pos.y + ClanShipOffset, pos.z);
            }

            if (isMatchPoint)
            {
                var pos = transform.position;
                return new Vector3(pos.x, pos.y + MatchPointOffset, pos.z);
            }
            
            if (_data == null)
            {
                return transform.position;
            }

            if (_data is MapObjectChest || _data is MapObjectShip)
            {
                var pos = transform.position;
                return new Vector3(pos.x, pos.y + ClanShipOffset, pos.z);
            }

            return transform.position;
        }
    }

    void Start()
    {
        if (GetComponent<ShipAgent>())
        {
            // Applies any interaction already in progress, so a ship that spawns during one stops
            // at once instead of waiting for the next event.
            stopIfThisShip(_regionInteractor.instance.currentInteraction);
            _regionInteractor.instance.onInteracted += stopIfThisShip;
            _regionInteractor.instance.onStoppedInteract += startShip;
        }
    }
    
    void OnDestroy()
    {
        // Uses the same condition as Start, so only objects that subscribed unsubscribe, and the
        // shared interactor stops calling into a destroyed object.
        if (GetComponent<ShipAgent>())
        {
            _regionInteractor.instance.onInteracted -= stopIfThisShip;
            _regionInteractor.instance.onStoppedInteract -= startShip;
        }
    }

    public void update(MapObject data)
    {
        _data = data;

        if (data != null)
        {
            if (_constantPosition == null)
            {
                // The position at the first qualifying update is frozen. A later update with
                // another type does not unfreeze it.
                if (data is MapObjectEncounter || data is MapObjectBoss || data is MapObjectPvPBuilding || data is MapObjectRegion || data is MapObjectWeekly)
                {
                    _constantPosition = transform.position;
                }
            }
        }

        Utils.tryCast<MapObjectChest>(data, updateChest);
    }

    /// <summary>
    /// Returns null for every other data type, including null data.
    /// </summary>
    public PoolObjectData getSaveData()
    {
        if (_data is MapObjectShip)
        {
            return getShipPoolObjectData();
        }
        
        if (_data is MapObjectChest)
        {
            return getChestPoolObjectData();
        }
        
        return null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isDragging)
        {
            return;
        }

        if (_data is MapObjectShip && (_data as MapObjectShip).state != MapObjectShip.State.Active)
        {
            return; //can't click on an inactive ship
        }

        if (onClick != null)
        {
            onClick();
        }
    }

    /// <summary>
    /// Requires a parent transform and a ShipAgent. The yaw is stored as the fourth component of
    /// the position.
    /// </summary>
    private PoolObjectData getShipPoolObjectData()
    {
        return new DailyShipBattleData()
        {
            parentName = transform.parent.name,
            position = new Data.Position4D(transform.position.x, transform.position.y, transform.position.z, transform.eulerAngles.y),
            lastDestination = (Data.Position3D)GetComponent<ShipAgent>().currentDestination
        };
    }
    
    private PoolObjectData getChestPoolObjectData()
    {
        return new PoolObjectData {parentName = transform.parent.name};
    }

    /// <summary>
    /// Matching is by GameObject name, so the object's name must equal the ship id for the stop to
    /// apply.
    /// </summary>
    private void stopIfThisShip(MapObject data)
    {
        if (data is MapObjectPvPShip && name == (data as MapObjectPvPShip).shipData.shipData.shipId)
        {
            GetComponent<ShipAgent>().shipStopped = true;
        }
    }
    
    /// <summary>
    /// Resumes whichever ship receives the event and ignores the argument.
    /// </summary>
    private void startShip(object dummy)
    {
        GetComponent<ShipAgent>().shipStopped = false;
    }

    private void updateChest(MapObjectChest chestData)
    {
        // Only the Finished state triggers the animation, and nothing happens when there is no
        // main camera.
        if (chestData.state == MapObjectChest.State.Finished)
        {
            copyAndAnimatePicking(Camera.main);
        }
    }

    /// <summary>
    /// Reparents the "OpenChestEffect" child so it no longer follows this transform, and keeps the
    /// reference so destroy can dispose of it too.
    /// </summary>
    private void detachParticle()
    {
        _particle = transform.FindChild("OpenChestEffect");
        if (_particle != null)
        {
            _particle.SetParent(transform.parent);
        }
    }

    private void copyAndAnimatePicking(Camera mainCamera)
    {
        if (mainCamera == null)
        {
            return;
        }

        // The duplicate is animated instead of this object. Its buoyancy is switched off so that
        // it does not override the rotation.
        var dupedAnimator = GUIUtils.dupe(GetComponent<Animator>());
        var buoyant = dupedAnimator.GetComponent<GameGraphics.Buoyancy>();
        if (buoyant != null)
        {
            buoyant.enabled = false;
        }
        dupedAnimator.enabled = true;
        dupedAnimator.SetBool("Opened", true);
        var dupedTransform = dupedAnimator.transform;
        // LookAt serves only to measure the yaw toward the camera. The old angles are restored at
        // once, and the Rotation behaviour turns the copy over time.
        var oldAngles = dupedTransform.transform.localEulerAngles;
        dupedTransform.LookAt(mainCamera.transform);
        var newAngles = dupedTransform.transform.localEulerAngles;
        dupedTransform.transform.localEulerAngles = oldAngles;

        float angleOffset = Mathf.DeltaAngle(oldAngles.y, newAngles.y);
        var rotationBehaviour = dupedAnimator.GetBehaviour<GameGUI.Animations.Rotation>();
        rotationBehaviour.angles = new Vector3(oldAngles.x, newAngles.y, oldAngles.z);
        // A turn of 225 degrees maps to 1 s before clamping. A 90° turn gives 0.4 s, 180° gives
        // 0.8 s, and 45° is raised to 0.4 s.
        rotationBehaviour.duration = Mathf.Clamp(Mathf.Abs(angleOffset / 225.0f), 0.4f, 0.8f);
        rotationBehaviour.target = dupedTransform;
    }

    private void destroy()
    {
        SceneUtils.disableDestroy(gameObject);
        SceneUtils.disableDestroy(ref _particle);
    }
}
