using System;
using UnityEngine;

/// <summary>
/// A clan-war ship: sails to a destination, then turns to its look direction and reports it stopped;
/// a ship that loses its battle reports itself destroyed.
/// </summary>
public class BattleShip : MonoBehaviour
{
    public float speed = 10f;

    public string shipID;
    public bool isAttacker;
    public Vector3 lookTarget;

    public event Action<BattleShip> onShipStopped;
    public event Action<BattleShip> onDestroyed;

    private Vector3 _destination;
    private bool _sailing;

    public bool isOnline { get; private set; }

    public void setDestination(Vector3 destination)
    {
        _destination = new Vector3(destination.x, transform.position.y, destination.z);
        _sailing = true;
    }

    public void setInitState(Vector3 position, Vector3 look)
    {
        _sailing = false;
        transform.position = new Vector3(position.x, transform.position.y, position.z);
        lookTarget = look;
        faceLookTarget();
        keepAfloat();
    }

    public void setBattleEnd(bool alive, bool animate)
    {
        _sailing = false;
        if (!alive && onDestroyed != null)
            onDestroyed(this);
    }

    public void setOnline(bool online)
    {
        isOnline = online;
    }

    private void Update()
    {
        if (!_sailing)
            return;
        var toTarget = _destination - transform.position;
        var step = speed * Time.deltaTime;
        if (toTarget.magnitude <= step)
        {
            transform.position = _destination;
            _sailing = false;
            faceLookTarget();
            keepAfloat();
            if (onShipStopped != null)
                onShipStopped(this);
            return;
        }
        transform.rotation = Quaternion.LookRotation(toTarget);
        transform.position += toTarget.normalized * step;
        keepAfloat();
    }

    /// <summary>
    /// The ship's buoyancy holds it where it floats, so it is told the ship's new place and heading, as a ShipAgent does.
    /// </summary>
    private void keepAfloat()
    {
        var buoyancy = GetComponent<GameGraphics.Buoyancy>();
        buoyancy.TargetYaw = transform.eulerAngles.y;
        buoyancy.TargetOceanPos = new Vector2(transform.position.x, transform.position.z);
    }

    private void faceLookTarget()
    {
        if (lookTarget != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(new Vector3(lookTarget.x, 0f, lookTarget.z));
    }
}
