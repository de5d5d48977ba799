using Data.GameObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Store
{
    /// <summary>
    /// One row of a booster's drop chances: the rarity, how many heroes of it and the chance.
    /// </summary>
    public class DropChance : MonoBehaviour
    {
        [SerializeField] private Text _rarity;
        [SerializeField] private Text _amount;
        [SerializeField] private Text _chance;

        public GOHeroRarity rarity { get; private set; }

        public void set(GOHeroRarity rarity, string amount, string chance)
        {
            this.rarity = rarity;
            _rarity.text = rarity.ToString();
            _amount.text = amount;
            _chance.text = chance;
        }
    }
}
