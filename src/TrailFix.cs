/*
 * Holds a coroutine that waits one frame and then activates every direct child; the children are
 * switched through changeChildsEnabled.
 */
using System.Collections;
using UnityEngine;

public class TrailFix : MonoBehaviour
{
	private void OnEnable()
	{
	}

	private IEnumerator activateTrail()
	{
		yield return null;
		changeChildsEnabled(true);
	}

	private void changeChildsEnabled(bool value)
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(value);
		}
	}
}
