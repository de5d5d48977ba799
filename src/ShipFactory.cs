/*
 * Loads a ship model as a sibling of a control object and wires the two together. The control's
 * ShipAgent gets the model's buoyancy and sail components. Its NavMeshAgent takes speed, angular
 * speed and radius from the model's ShipData, receives the first free avoidance priority, and is
 * warped to the model's position. The result is null for a null control; otherwise it is whatever
 * the loader returned.
 */
using Game;
using UnityEngine;
using UnityEngine.AI;

public class ShipFactory : IShipFactory
{
    private const int MaxPriority = 100;

    private IResourcesObjectFactory _resourceObjectFactory;

    public ShipFactory(IResourcesObjectFactory resourceObjectFactory)
    {
        _resourceObjectFactory = resourceObjectFactory;
    }

    public GameObject createShip(GameObject shipControl, string shipName)
    {
        if (shipControl == null)
        {
            return null;
        }

        GameObject shipGameObject = _resourceObjectFactory.loadObject(ResourceType.Ship, shipName);

        if (shipGameObject != null)
        {
            shipGameObject.transform.SetParent(shipControl.transform.parent);
            shipGameObject.transform.localPosition = Vector3.zero;

            ShipAgent shipAgent = shipControl.GetComponent<ShipAgent>();
            NavMeshAgent navMeshAgent = shipControl.GetComponent<NavMeshAgent>();
            ShipData shipData = shipGameObject.GetComponent<ShipData>();
            if (shipAgent != null)
            {
                // The model must have a Buoyancy component, or the next line fails on null.
                shipAgent.Buoyancy = shipGameObject.GetComponent<GameGraphics.Buoyancy>();
                shipAgent.Buoyancy.TargetOceanPos = shipGameObject.transform.position;
                shipAgent.SailController = shipGameObject.GetComponent<ShipSailsController>();
            }

            if (navMeshAgent != null && shipData != null)
            {
                navMeshAgent.speed = shipData.maxLinearSpeed;
                navMeshAgent.angularSpeed = shipData.maxAngularSpeed;
                navMeshAgent.radius = shipData.navMeshAgentRadius;

                navMeshAgent.avoidancePriority = getFreePriority();

                navMeshAgent.Warp(shipGameObject.transform.position);
            }
        }

        return shipGameObject;
    }

    /// <summary>
    /// Sorts the priorities of every NavMeshAgent found, including the control's own, and returns
    /// the first index whose sorted value differs from it. For example, {0, 1, 3} yields 2, and no
    /// agents yields 0. If 0 to 99 are all taken, it falls back to 0.
    /// </summary>
    private int getFreePriority()
    {
        var agents = MonoBehaviour.FindObjectsOfType<NavMeshAgent>();

        var priorities = System.Array.ConvertAll(agents, (NavMeshAgent agent) =>
            {
                return agent.avoidancePriority;
            });

        System.Array.Sort(priorities);

        for (int i = 0; i < MaxPriority; ++i)
        {
            if (i >= priorities.Length || priorities[i] != i)
            {
                return i;
            }
        }

        return 0;
    }
}
