/*
 * Fills a ship sub-category panel with a localized description and one buff row for each entry in
 * a dictionary. The rows are clones of a template item, which Clear destroys again.
 */
using Game.Store;
using Game.TechTree;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


namespace GameGUI.Widgets
{
    public class ShipSubCategoryInfo : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _description;

        /// <summary>
        /// A template that is cloned into its own parent for each buff and never destroyed by
        /// Clear.
        /// </summary>
        [SerializeField]
        private ShipBuffItem _shipBuffItem;

        private const string CabinDescLoc = "dialog/shop/ship/{0}/description";

        protected readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();

        private List<ShipBuffItem> _buffs = new List<ShipBuffItem>();

        public void init(Dictionary<string, TechTreeBuff> buffs, string ship_id)
        {
            // The key follows the pattern "dialog/shop/ship/<ship_id>/description".
            _description.text = _localization.instance.localizedOrKey(string.Format(CabinDescLoc, ship_id));

            foreach (KeyValuePair<string, TechTreeBuff> entry in buffs)
            {
                GameObject obj = Instantiate(_shipBuffItem.gameObject, _shipBuffItem.transform.parent);
                // Each clone gets unit scale and is activated, so it shows even while the template
                // is inactive.
                obj.transform.localScale = Vector3.one;
                obj.SetActive(true);

                ShipBuffItem item = obj.GetComponent<ShipBuffItem>();

                item.init(entry.Key, entry.Value.min_level, entry.Value.max_level);
                _buffs.Add(item);
            }
        }

        /// <summary>
        /// Call this before init on a panel that is reused; otherwise rows from earlier calls
        /// remain alongside the new ones.
        /// </summary>
        public void Clear()
        {
            foreach (ShipBuffItem item in _buffs)
            {
                Destroy(item.gameObject);
            }
            _buffs.Clear();
        }
    }
}
