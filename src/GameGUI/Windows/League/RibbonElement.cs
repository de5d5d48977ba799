/*
 * Serializable set of image, button, layout and tooltip anchor references for one league ribbon.
 */
using Controls;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.League
{
	[System.Serializable]
	public class RibbonElement
	{
		public Image image;
		public RectTransform rect;
		public Image bkg_dis;
		public Image bkg_en;
		public Button button;
		public GameObject tooltipAnchor;
	}
}
