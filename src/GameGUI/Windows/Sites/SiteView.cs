using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Sites
{
	/// <summary>
	/// One site's row in the sites list: its name and region, and, for a site in an opened region, the button that
	/// travels there through the sites window.
	/// </summary>
	public class SiteView : MonoBehaviour, ISiteView
	{
		[SerializeField] private Text _title;
		[SerializeField] private Text _description;
		[SerializeField] private Button _transportButton;

		public void setData(object data)
		{
			var site = (SiteWrapper)data;
			_title.text = site.title;
			_description.text = site.description;
			_transportButton.gameObject.SetActive(site.isActive);
			_transportButton.onClick.RemoveAllListeners();
			_transportButton.onClick.AddListener(() => GetComponentInParent<ISitesView>().onTransportToBuilding(site.id));
		}
	}
}
