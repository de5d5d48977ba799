/*
 * Shows one hero requirement of a task as two bundled sprites, a frame chosen by rarity and an
 * icon chosen by faction, and opens a requirement tooltip when clicked.
 */
using Data;
using Data.GameObjects;
using GameGUI.ListView;
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroTask {
	public class HeroRequirementItem : MonoBehaviour {
		private const string RarityRequirementPathFormat = "frame_{0}";
		private const string FactionRequirementPathFormat = "faction_{0}";

		[SerializeField] private Image _frame;
		[SerializeField] private Image _image;

		private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

		public HeroRequirement data {
			get {
				// The requirement is read from the nearest DataMarker up the hierarchy, so the
				// item must sit under a marker holding a HeroRequirement.
				return (HeroRequirement) GetComponentInParent<DataMarker>().data;
			}
		}

		private void Start() {
            // Settings are built once here, so the tooltip keeps the requirement that was present
            // at Start.
            var tooltipSettings = new Tooltip.Settings(Tooltip.Type.hero_requirement, data, gameObject);
			var button = this.gameObject.AddComponent<Button>();
            button.onClick.AddListener(() => {
                Tooltip tooltip = TheGame.ioc.getClass<IGUILoader>(false).loadPanel<Tooltip>(this.transform);
                tooltip.show(tooltipSettings);
            });
        }

		public void show(HeroRequirement data) {
			var rarityRequirement = _resourceManager.instance.getBundledSprite("HeroTask", string.Format(RarityRequirementPathFormat, data.hero_rarity));
			var factionRequirement = _resourceManager.instance.getBundledSprite("HeroTask", string.Format(FactionRequirementPathFormat, data.hero_faction.clearServiceChars()));
			
			_frame.sprite = rarityRequirement;
			_image.sprite = factionRequirement;
			
			gameObject.SetActive(true);
		}
	}
}
