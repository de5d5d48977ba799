using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.TechTree
{
	/// <summary>
	/// One requirement row of the ship upgrade window, with its pass and fail marks.
	/// </summary>
	public class RequementElement : MonoBehaviour
	{
		public Text requementText;
		public Image pass;
		public Image fail;
	}
}
