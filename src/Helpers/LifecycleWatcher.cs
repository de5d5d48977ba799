using UnityEngine;

namespace Helpers
{
    /// <summary>
    /// Marks a gear slot of the hero info window; the window adds it disabled and calls nothing on it.
    /// </summary>
    public class LifecycleWatcher : MonoBehaviour
    {
    }
}
