using UnityEngine;

namespace GameGUI.ListView
{
    /// <summary>
    /// Holds the data an item of a list view shows.
    /// </summary>
    public class DataMarker : MonoBehaviour
    {
        public object data;
    }
}
