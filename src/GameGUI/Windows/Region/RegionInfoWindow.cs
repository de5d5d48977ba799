/*
 * Region card on the global map. show fills the name and description from the region id and writes
 * four counters as "completed/count". It marks the region as locked when its state is Locked and
 * then opens the window. The enter button calls okHandle.
 */
using Data;
using Game.MapObjects.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
    /// <summary>
    /// Region card on the global map: name, description, progress of its quests, encounters,
    /// ships and chests, and the enter button (ok); a locked region cannot be entered.
    /// </summary>
    public class RegionInfoWindow : GameplayWindow
    {
        [SerializeField] private Text _title;
        [SerializeField] private Text _description;
        [SerializeField] private Text _mainQuests;
        [SerializeField] private Text _sideEncounters;
        [SerializeField] private Text _ships;
        [SerializeField] private Text _chests;
        [SerializeField] private GameObject _locked;
        [SerializeField] private Button _enterButton;

        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        protected override void Awake()
        {
            base.Awake();
            // Added once in Awake, so it stays in place across repeated show calls.
            _enterButton.onClick.AddListener(okHandle);
        }

        public void show(MapObjectRegion data)
        {
            _title.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.RegionName(data.id));
            _description.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.RegionDescription(data.id));
            _mainQuests.text = progress(data.mainQuestsCompleted, data.mainQuestsCount);
            _sideEncounters.text = progress(data.sideEncountersCompleted, data.sideEncountersCount);
            _ships.text = progress(data.shipsCompleted, data.shipsCount);
            _chests.text = progress(data.chestsCompleted, data.chestsCount);
            // Only the Locked state disables entry. Every other state can be entered.
            var locked = data.state == MapObjectRegion.State.Locked;
            _locked.SetActive(locked);
            _enterButton.interactable = !locked;
            // The window opens only after all fields are filled.
            show();
        }

        private static string progress(int completed, int count)
        {
            // For example, 2 of 5 quests gives "2/5". The counts are shown as given.
            return string.Format("{0}/{1}", completed, count);
        }
    }
}
