/*
 * Holds the target position and the blend amount that Transaction reads.
 */
using UnityEngine;

public class TransactionAnimatorHelper : MonoBehaviour {
	public float transactionAmount;
	public Vector3 newPosition;
}
