/*
 * Steers a ship along a NavMesh path by feeding speeds to a ShipMovement and then copying that
 * movement's pose onto this transform. moveToPosition sets a path and then stops the agent, so the
 * agent supplies the path while ShipMovement does the moving. updateShipMovement must be called
 * before any path exists, because LateUpdate uses shipMovement without a null check.
 * onPathComplete fires once each time a followed path disappears.
 */
using UnityEngine;
using UnityEngine.AI;
using System;

public class ShipAI : MonoBehaviour
{
    public NavMeshAgent navMeshAgent;

    public float shipLinearSpeed = 0.3f;
    public float shipAngularSpeed = 0.3f;

    [HideInInspector]
    public ShipMovement shipMovement { get; private set; }

    public event Action<ShipAI> onPathComplete;

    private bool _pathActive;

    public void updateShipMovement(ShipMovement movement)
    {
        shipMovement = movement;
    }

    private void LateUpdate()
    {
        if ( navMeshAgent.hasPath )
        {
            _pathActive = true;

            // Tests the straight-line distance to the final destination, not the remaining path
            // length. Clearing the path here lets the next frame raise onPathComplete.
            if ( checkOnStopDistance(navMeshAgent.stoppingDistance) )
            {
                navMeshAgent.ResetPath();

                shipMovement.setLinearSpeed(0.0f);
                shipMovement.setAngularSpeed(0.0f);
            }
            else
            {
                // The y of the cross product is the sine of the signed angle to the steering
                // target. A target directly to the right gives 1, which becomes -0.3 at the
                // default angular speed.
                Vector3 needRotation = Vector3.Cross(transform.forward, (navMeshAgent.steeringTarget - transform.position).normalized);

                shipMovement.setLinearSpeed(this.shipLinearSpeed);
                shipMovement.setAngularSpeed(needRotation.y * (-1.0f) * this.shipAngularSpeed);
            }

            transform.position = shipMovement.transform.position;
            transform.rotation = shipMovement.transform.rotation;
            navMeshAgent.transform.localPosition = Vector3.zero;
            navMeshAgent.transform.localEulerAngles = Vector3.zero;
        }
        else if (_pathActive)
        {
            // Raised once per arrival, when a followed path ends.
            _pathActive = false;
            if (onPathComplete != null)
            {
                onPathComplete(this);
            }
        }
    }

    public bool isReachable(Vector3 position)
    {
        var path = new NavMeshPath();
        navMeshAgent.CalculatePath(position, path);
        // Only a complete path counts as reachable; partial and invalid paths are rejected.
        return path.status == NavMeshPathStatus.PathComplete;
    }

    /// <summary>
    /// While a path is active, LateUpdate copies shipMovement's pose back onto this transform.
    /// </summary>
    public void setPosition(Vector3 position)
    {
        if (shipMovement != null)
        {
            shipMovement.transform.position = position;
        }
        else
        {
            transform.position = position;
        }
    }

    /// <summary>
    /// Rotates only this transform, and LateUpdate overwrites it from shipMovement while a path
    /// exists.
    /// </summary>
    public void setRotation(float eulerAngleY)
    {
        Vector3 ea = transform.eulerAngles;
        ea.y = eulerAngleY;
        transform.eulerAngles = ea;
    }

    public void moveToPosition(Vector3 position)
    {
        // clear previous path
        navMeshAgent.ResetPath();

        NavMeshPath path = new NavMeshPath();
        navMeshAgent.CalculatePath(position, path);
        navMeshAgent.SetPath(path);
        navMeshAgent.Stop();
    }

    public Vector3 getDestination()
    {
        return navMeshAgent.destination;
    }

    private bool checkOnStopDistance(float stoppingDistance)
    {
        return Vector3.Distance(transform.position, navMeshAgent.destination) < stoppingDistance;
    }
}
