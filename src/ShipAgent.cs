using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Wandering ship: picks random points ahead, may pause near each one, and raises or lowers the
/// sails to match.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class ShipAgent : MonoBehaviour
{
    public event Action<ShipAgent> onDestinationReached;
    
    public GameGraphics.Buoyancy Buoyancy;
    public ShipSailsController SailController;

    public bool shipEnabled = true;

    public Vector3 currentDestination
    {
        get { return _destination; }
    }

    //Minimun destination offset
    public float RandomAngle = 90f;
    //Min/Max new destination distance
    public Vector2 RandomRadiusMinMax = new Vector2(50f, 150f);
    //Stop probability
    [Range(0f, 1f)]
    public float StopProbability = 0.5f;
    //Min/Max stop duration
    public Vector2 RandomStopDurationMinMax = new Vector2(1f, 5f);
    //Destination distance to stop
    public float StopDistance = 20f;

    private NavMeshAgent __agent;
    private NavMeshAgent _agent
    {
        get
        {
            if (__agent == null)
            {
                __agent = GetComponent<NavMeshAgent>();
            }
            return __agent;
        }
    }

    private GameGraphics.PlaneOcean _ocean;

    private Vector3 _destination;

    private float _stopDuration;
    private float _stopTimer;

    private bool _isDiceRolled;
    private bool _isStopped;
    private float _defaultSpeed;
    private bool _isDestinationReached;

    private bool _shipStopped;
    /// <summary>
    /// Setting this to true lowers the sails at once, while setting it to false raises them only if
    /// no random pause is running.
    /// </summary>
    public bool shipStopped
    {
        get { return _shipStopped; }
        set
        {
            _shipStopped = value;
            if (value)
            {
                _agent.Stop();
                if (SailController != null)
                    SailController.IsSailsRaised = false;
            }
            else
            {
                _agent.Resume();
                if (!_isStopped && shipEnabled && SailController != null)
                {
                    SailController.IsSailsRaised = true;
                }
            }
        }
    }
    
    private void Start()
    {
        _agent.autoRepath = false;

        //Cache default speed to handle slowing down when approaching
        _defaultSpeed = _agent.speed;

        _ocean = FindObjectOfType<GameGraphics.PlaneOcean>();

        if (_ocean == null || _agent == null || Buoyancy == null)
        {
            enabled = false;
        }

        // Sails start raised only when a destination is already set and the ship is not stopped.
        if (SailController != null)
        {
            SailController.IsSailsRaised = _destination != Vector3.zero && !shipStopped;
        }
    }

    private void LateUpdate()
    {
        if (!shipEnabled || shipStopped)
        {
            return;
        }

        //Waiting for distance to destination to be less than stop distance
        float distance = Vector3.Distance(transform.position, _agent.destination);
        if (distance < StopDistance)
        {
            //Roll the dice if not already rolled
            if (!_isDiceRolled)
            {
                // One roll for each approach; with probability 0.5 the ship pauses at this point.
                _isStopped = UnityEngine.Random.value <= StopProbability;
                _isDiceRolled = true;

                if (_isStopped)
                {
                    //Reset stop timer and randomize stop duration
                    _stopDuration = UnityEngine.Random.Range(RandomStopDurationMinMax.x, RandomStopDurationMinMax.y);
                    _stopTimer = 0;
                }
            }

            //If stopping, lower the speed and tick the timer
            if (_isStopped)
            {
                //Lower sails if needed
                if (SailController != null && SailController.IsSailsRaised)
                {
                    SailController.IsSailsRaised = false;
                }
                //Slow down when approaching
                _agent.speed = Mathf.Lerp(_defaultSpeed, 0f, 1f - distance / StopDistance);
            }

            //Only start checking the timer or rolling a new destination when close to the destination
            if (distance < StopDistance * 0.2f)
            {
                // Fires once for each destination; the flag is cleared only when a new destination
                // is chosen.
                if (!_isDestinationReached && onDestinationReached != null)
                {
                    onDestinationReached(this);
                    _isDestinationReached = true;
                }

                if (_isStopped)
                {
                    _stopTimer += Time.deltaTime;

                    //If the timer exceeded set limit, resume from stop
                    if (_stopTimer > _stopDuration)
                    {
                        _isStopped = false;
                    }
                }
                else
                {
                    //Raise sails if needed
                    if (SailController != null && !SailController.IsSailsRaised)
                    {
                        SailController.IsSailsRaised = true;
                    }

                    //Generate new destination after sails are raised to full height
                    if (SailController == null || SailController.IsSailsFullRaised)
                    {
                        setDestination(GenerateNewDestination());

                        //Reset dice roll
                        _isDiceRolled = false;
                        _isDestinationReached = false;
                    }
                }
            }
        }
        //Outside stop distance, accelerate to full speed once sails are fully raised
        else if (SailController == null || SailController.IsSailsFullRaised)
        {
            // Moves 10% toward the default speed each frame, so the rate depends on frame rate.
            _agent.speed = Mathf.Lerp(_agent.speed, _defaultSpeed, 0.1f);
        }

        Buoyancy.TargetYaw = transform.eulerAngles.y;
        Buoyancy.TargetOceanPos = new Vector2(transform.position.x, transform.position.z);
    }

    /// <summary>
    /// Picks a point ahead of the ship, turned by a random angle that narrows toward the ocean
    /// center the farther the ship is from it.
    /// </summary>
    public Vector3 GenerateNewDestination()
    {
        //Ship forward vector without offset
        Vector3 forward = transform.forward;
        forward.y = 0;

        //Generate new destination point
        Vector3 newDest;
        newDest = new Vector3();

        //Initial new destination direction is straight on
        Vector3 newDestDir = forward;

        // With no ocean, the destination stays at the zero vector.
        if (_ocean != null)
        {
            //Shoremap center in world coordinates
            Vector3 shoremapWorldCenter = _ocean.transform.position + _ocean.shoremapSettings.shoremapBounds.center;

            //Distance from ship to shoremap center
            float distToCenter = Vector3.Distance(shoremapWorldCenter, transform.position);

            //Normalized distance from current position to ocean center
            float normDistToCenter = distToCenter / _ocean.shoremapSettings.shoremapBounds.extents.magnitude;

            normDistToCenter = Mathf.Clamp01(normDistToCenter);

            //Minimum destination angle offset
            float randomAngMin = RandomAngle * normDistToCenter * 0.5f;
            //Desired destination offset angle
            float randomAng = UnityEngine.Random.Range(randomAngMin, RandomAngle * 0.5f);

            //Force new directions towards the ocean center to avoid being stuck in rocks
            if (normDistToCenter > 0)
            {
                //Direction from current position to ocean center
                Vector3 toCenter = shoremapWorldCenter - transform.position;

                //Possible directions
                Vector3 dirOne = Quaternion.Euler(0, -randomAng, 0) * forward;
                Vector3 dirTwo = Quaternion.Euler(0, randomAng, 0) * forward;

                //Angle from direction to ocean
                float angleOne = Vector3.Angle(toCenter, dirOne);
                float angleTwo = Vector3.Angle(toCenter, dirTwo);

                if (angleOne < angleTwo)
                {
                    newDestDir = dirOne;
                }
                else
                {
                    newDestDir = dirTwo;
                }
            }
            else
            {
                //Negative or positive offset
                randomAng *= Mathf.Sign(UnityEngine.Random.Range(-1, 1));

                //Rotate direction by offset
                newDestDir = Quaternion.Euler(0, randomAng, 0) * forward;
            }

            //Random offset radius from min to max
            float randomRadius = UnityEngine.Random.Range(RandomRadiusMinMax.x, Mathf.Min(RandomRadiusMinMax.y, _ocean.shoremapSettings.shoremapBounds.extents.magnitude - distToCenter));

            //Calculate new destination point
            newDest = transform.position + newDestDir * randomRadius;
        }
        _destination = newDest;

        // The stored destination keeps the computed y, while the returned one uses the ship's own
        // height.
        return new Vector3(newDest.x, transform.position.y, newDest.z);
    }

    public void setDestination(Vector3 destination)
    {
        _destination = destination;

        _agent.SetDestination(destination);
    }

    private void OnDrawGizmosSelected()
    {
    }
}
