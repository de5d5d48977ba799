/*
 * A single hero-reward icon: set stores the hero id and amount, which the preview window reads to
 * spot changed rewards, and shows the amount as "x" plus the number, the hero portrait from the
 * bundle, and a rarity icon.
 */
using Common;
using Core;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Tournament
{
    public class TournamentReward : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _countText;
        [SerializeField] private Image _portrait;
        [SerializeField] private Image _rarityImage;
        [SerializeField] private Sprite[] _rarityIcons;

        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

        public string hero { get; private set; }
        public int quantity { get; private set; }

        public void set(Data.GameObjects.GOHeroRarity rarity, string hero, int quantity)
        {
            this.hero = hero;
            this.quantity = quantity;

            _countText.text = string.Format("x{0}", quantity);
            Sprite icon = GUIUtils.getBundledSprite(_resourceManager.instance, "HeroesPortraits", hero);
            _portrait.sprite = icon;
            // The rarity icon is the sprite whose name equals the rarity enum's name.
            _rarityImage.sprite = _rarityIcons.find(item => item.name == rarity.ToString());
        }
    }
}
