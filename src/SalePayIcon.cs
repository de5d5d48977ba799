using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the discounted price text. setPrice writes the string in as given.
/// </summary>
public class SalePayIcon : MonoBehaviour
{
	[SerializeField] Text _priceText;

	public void setPrice(string realPrice)
	{
		_priceText.text = realPrice;
	}

}
