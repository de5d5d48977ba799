using GameGUI.Windows.Gear;
using UnityEngine;

namespace GameGUI.Windows.HeroInfo
{
	public partial class HeroInfoWindow
	{
		/// <summary>
		/// Lays a copy of the gear slots over them and plays the fusing animation on it; the copy
		/// stays until another hero is shown.
		/// </summary>
		private void showGearFusingCopy(int gearLevel)
		{
			Platform.SceneUtils.disableDestroy(_gearLayoutCopy);
			_gearLayoutCopy = Instantiate(_gearLayout, _gearLayout.parent);
			_gearLayoutCopy.name = "GearFusing_" + gearLevel;
			foreach (var item in _gearLayoutCopy.GetComponentsInChildren<GearItem>())
				item.play(GearItem.Animation.Crafted);
		}
	}
}
