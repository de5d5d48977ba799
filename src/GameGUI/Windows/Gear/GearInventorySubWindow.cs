/*
 * Paged grid of gear items. show sorts the given list in place and sets the page count, then
 * clicks the first item shown. Each page change copies one slice of the list into a single shared
 * view model. The view model's onSetData binds each GearItem and re-highlights the item whose
 * inventoryId was last selected. Selection is tracked both by item component and by inventory id,
 * because item components are reused across pages.
 */
using System;
using System.Collections.Generic;
using GameGUI.ListView;
using GameGUI.Other;
using UnityEngine;

namespace GameGUI.Windows.Gear {
    public class GearInventorySubWindow : MonoBehaviour {
        private const string LogTag = "GearInventory";
        
        public event Action<GearWrapper> onClicked;
        
        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<Game.ISimpleLibrary<Game.Gear.HeroGearTemplate>> _heroGearLibrary = new LazyInjection<Game.ISimpleLibrary<Game.Gear.HeroGearTemplate>>();

        private readonly ItemsListViewModel<GearWrapper> _inventoryViewModel = new ItemsListViewModel<GearWrapper>();

        [SerializeField] private ItemsListView _inventoryListView;
        [SerializeField] private PaginationPanel _pagination;

        /// <summary>
        /// Items per page. For example, 50 items give 50 / 24 ≈ 2.08, which rounds up to 3 pages.
        /// </summary>
        private int _gridPageCount = 24;

        private List<GearWrapper> _inventoryList;
        
        private GearItem _viewing;
        private string _viewingId;
        

        private void Awake() {
            _pagination.onPageChange += onPageChanged;
            _inventoryListView.onSetData += delegate(object dataObj, GameObject itemGO) {
                var data = (GearWrapper)dataObj;
                var item = itemGO.GetComponent<GearItem>();

                item.update(data, true);
                // A click raises onClicked with the bound gear and then marks this item as
                // selected.
                item.onClick = () => {
                    onClicked(data);
                    toggleCurrent(item);
                };
                
                // When a reused component was highlighted for other gear, it is reset and _viewing
                // is cleared, but _viewingId is kept so the highlight returns when that gear is
                // shown again.
                if (_viewingId == data.inventoryId) {
                    toggleCurrent(item);
                } else if (_viewing == item) {
                    item.showNormal();
                    _viewing = null;
                }
            };
            
            _inventoryListView.viewModel = _inventoryViewModel;
        }
        
        public void show(List<GearWrapper> inventoryList) {
            _inventoryList = inventoryList;
            // Sorts the caller's list in place, not a copy.
            _inventoryList.Sort(compareTierFactionIdent);
            
            // The count is cast to float so that CeilToInt can round a partial page up.
            var pagesCount = (float) inventoryList.Count / _gridPageCount;
            _pagination.refresh(Mathf.CeilToInt(pagesCount));
            
            // Выбираем первого, если есть в инвентаре
            var firstItem = _inventoryListView.GetComponentInChildren<GearItem>();
            // GetComponentInChildren finds the first active GearItem; invoking its onClick selects
            // it and raises onClicked.
            if (firstItem != null) {
                firstItem.onClick.Invoke();
            }
        }

        private void onPageChanged(int index) {
            // With an empty or missing list, the page shown before is left as it is.
            if (_inventoryList == null || _inventoryList.Count == 0) {
                return;
            }
            
            var fromIndex = index * _gridPageCount;
            var toIndex = fromIndex + _gridPageCount - 1;
            
            var maxIndex = _inventoryList.Count - 1;
            // Clamping keeps the indices in range. For 50 items, page 2 covers 48 to 71, clamped
            // to 48 to 49. Page 5 gives 120 to 143, clamped to 49 to 49, so only the last item is
            // shown.
            fromIndex = Mathf.Clamp(fromIndex, 0, maxIndex);
            toIndex = Mathf.Clamp(toIndex, fromIndex, maxIndex);

            var set = new List<GearWrapper>();
            for (int i = fromIndex; i <= toIndex; i++) {
                set.Add(_inventoryList[i]);
            }

            _inventoryViewModel.replace(set);
            _inventoryViewModel.refresh(false);
        }

        /// <summary>
        /// Clicking the item already selected un-highlights it and then highlights it again, so it
        /// ends up selected.
        /// </summary>
        private void toggleCurrent(GearItem item) {
            if (_viewing != null) {
                _viewing.showNormal();
            }

            item.showSelected();
            _viewing = item;
            _viewingId = item.inventoryId;
        }

        /// <summary>
        /// Orders by tier descending (the tier comparison is negated), then by faction ascending,
        /// then by id ascending. For example, tier 5 comes before tier 3, and items with the same
        /// tier and faction follow id order.
        /// </summary>
        private static int compareTierFactionIdent(GearWrapper first, GearWrapper second) {
            var tierDiff = first.tier.CompareTo(second.tier);
            if (tierDiff != 0) {
                return -tierDiff;
            }
            var factionDiff = first.template.faction.CompareTo(second.template.faction);
            if (factionDiff != 0) {
                return factionDiff;
            }
            return first.id.CompareTo(second.id);
        }
    }
}
