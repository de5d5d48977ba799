/*
 * Holds per-ship movement limits that ShipFactory copies onto the control object's NavMeshAgent.
 */
using UnityEngine;

public class ShipData : MonoBehaviour
{
    public float maxLinearSpeed = 10.0f;
    public float maxAngularSpeed = 100.0f;
    public float navMeshAgentRadius = 5.0f;
}
