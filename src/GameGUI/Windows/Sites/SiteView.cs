using Game.PvP.Building;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Sites
{
	/// <summary>
	/// One site's row in the sites list: its name and region, and, for a site in an opened region, the buttons that
	/// travel there and attack it through the sites window; an owned site's button claims its pending reward.
	/// </summary>
	public class SiteView : MonoBehaviour, ISiteView
	{
		[SerializeField] private Text _title;
		[SerializeField] private Text _description;
		[SerializeField] private Button _transportButton;
		[SerializeField] private Button _attackButton;
		[SerializeField] private Button _claimButton;

		public void setData(object data)
		{
			var site = (SiteWrapper)data;
			_title.text = site.title;
			_description.text = site.description;
			_transportButton.gameObject.SetActive(site.isActive);
			_transportButton.onClick.RemoveAllListeners();
			_transportButton.onClick.AddListener(() => GetComponentInParent<ISitesView>().onTransportToBuilding(site.id));
			_attackButton.gameObject.SetActive(site.isActive && !site.userIsOwner);
			_attackButton.onClick.RemoveAllListeners();
			_attackButton.onClick.AddListener(() => GetComponentInParent<ISitesView>().onAttackPvPBuilding(site.id));
			_claimButton.gameObject.SetActive(site.userIsOwner && (site.data as PvPBuildingWrapper)?.hasReward == true);
			_claimButton.onClick.RemoveAllListeners();
			_claimButton.onClick.AddListener(() => GetComponentInParent<ISitesView>().onClaimReward(site.id,
				recompense => RewardBlender.load().showUI(_claimButton.transform.position, recompense)));
		}
	}
}
