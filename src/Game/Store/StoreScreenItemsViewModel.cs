/*
 * Keeps the full product list and a filtered, visible subset for a store screen. setCategory
 * rebuilds the subset by category and purchase flags and may sort it, while count and getItem read
 * only that subset. From construction until Dispose it listens for global_flags_changed and raises
 * onStateChanged so the owner can redraw.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;

namespace Game.Store
{

    public class StoreScreenItemsViewModel : IDisposable
    {
        private readonly LazyInjection<IPlayerState>               _playerState = new LazyInjection<IPlayerState>();
        private readonly LazyInjection<IEventDispatcher>           _eventDispatcher = new LazyInjection<IEventDispatcher>();

        /// <summary>
        /// All products passed to the constructor; never replaced afterwards.
        /// </summary>
        private IList<ProductWrapper> _items;
        /// <summary>
        /// Same list as _items until the first setCategory call.
        /// </summary>
        private IList<ProductWrapper> _visibleItems;

        public event Action onStateChanged;

        public StoreScreenItemsViewModel(IList<ProductWrapper> items) {
            _items = items;
            _visibleItems = items;
            _eventDispatcher.instance.addEventListener("global_flags_changed", onGlobalFlagsChanged);
        }

        public void Dispose() {
            _eventDispatcher.instance.removeEventListener("global_flags_changed", onGlobalFlagsChanged);
        }

        public int count {
            get { return _visibleItems.Count; }
        }

        /// <summary>
        /// Keeps, in input order, items whose client category is in the list and that canShow
        /// allows, then sorts them with compareById when toSort is true.
        /// </summary>
        public void setCategory(List<string> category, bool toSort) {
            List<ProductWrapper> tempItems = new List<ProductWrapper>();

            foreach (var item in _items) {
                if (!category.Exists((string x) => x == item.client.category)) {
                    continue;
                }
                var canShow = this.canShow(item);
                if (!canShow) continue;
                tempItems.Add(item);
            }

            if (toSort) {
                tempItems.Sort(compareById);
            }

            _visibleItems = tempItems;
        }

        public ProductWrapper getItem(int index) {
            return _visibleItems[index];
        }

        /// <summary>
        /// Fires only when some visible item is one-time, since only those depend on global flags.
        /// </summary>
        private void onGlobalFlagsChanged(object _) {
            if (_visibleItems.has(item => item.oneTime) && onStateChanged != null) {
                onStateChanged();
            }
        }

        /// <summary>
        /// A one-time product is hidden once the player's global flag "pack_one_of_" plus its id is
        /// set.
        /// </summary>
        private bool canShow(ProductWrapper wrapper) {
            if (wrapper.oneTime && _playerState.instance.state.getGlobalFlag("pack_one_of_" + wrapper.id)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Order: subscriptions first, then one-time items, then by client.imitate when set, else
        /// by id. If one is a subscription and two is not, false.CompareTo(true) = -1, so one sorts
        /// first.
        /// </summary>
        private static int compareById(ProductWrapper one, ProductWrapper two) {
            var nameOne = one.client != null &&
                                                     !String.IsNullOrEmpty(one.client.imitate)
                ? one.client.imitate
                : one.id;
            var nameTwo = two.client != null &&
                                                     !String.IsNullOrEmpty(two.client.imitate)
                ? two.client.imitate
                : two.id;
            var val = two.isSubscription.CompareTo(one.isSubscription);
            if (val != 0) {
                return val;
            }
            val = two.oneTime.CompareTo(one.oneTime);
            if (val != 0) {
                return val;
            }
            return nameOne.CompareTo(nameTwo);
        }
    }
}
