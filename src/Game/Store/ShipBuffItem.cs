/*
 * Fills one row in a ship's buff list with the buff's localized, level-formatted name and its
 * icon.
 */
using Game.TechTree;
using GameGUI.Windows.TechTree;
using UnityEngine;
using UnityEngine.UI;


namespace Game.Store
{
    public class ShipBuffItem : MonoBehaviour
    {
        [SerializeField]
        private Image buffImage;

        [SerializeField]
        private TMPro.TextMeshProUGUI buffName;

        private const string BaffsLoc = "dialog/shop/ship/cabins/{0}";

        protected readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();

        public void init(string buffId, int min_lvl, int max_lvl)
        {
            // The buff id picks a key such as "dialog/shop/ship/cabins/<id>". The resulting text
            // is a format string in its own right, filled with min_lvl as {0} and max_lvl as {1}.
            buffName.text = string.Format(_localization.instance.localizedOrKey(string.Format(BaffsLoc, buffId)), min_lvl, max_lvl);
            buffImage.sprite = BuffIconHelper.getSprite(buffId);
        }
    }
}
