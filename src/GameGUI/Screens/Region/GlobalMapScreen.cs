using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// The global map: a region screen over every region, showing how many are open.
    /// </summary>
    public class GlobalMapScreen : RegionScreen
    {
        [SerializeField] private Text _openedRegions;

        public void setOpenedRegionCount(int count)
        {
            _openedRegions.text = count.ToString();
        }
    }
}
