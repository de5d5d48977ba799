using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	/// <summary>
	/// One price of a pay element that costs several currencies: the amount, its icon and the
	/// layout slot they share.
	/// </summary>
	public class MultipleCurrencyContainer : MonoBehaviour
	{
		public Text priceText;
		public Image priceImage;
		public LayoutElement layoutElement;
	}
}
