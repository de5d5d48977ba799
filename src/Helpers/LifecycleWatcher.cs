using UnityEngine;

namespace Helpers
{
	/// <summary>Marks a slot object whose life cycle is watched; the hero window adds it disabled.</summary>
	public class LifecycleWatcher : MonoBehaviour
	{
	}
}
