/*
 * A panel listing gear attribute bonuses as HeroStat rows cloned from a hidden template row.
 * update removes earlier rows, then walks every ItemAttribute.Param value in enum order and adds a
 * row only for params present in the list. asHorizontal replaces the grid layout with a horizontal
 * row and switches to white text with a plus prefix. GearItem calls it right after creating the
 * panel.
 */
using System;
using System.Collections.Generic;
using Common;
using Game.Gear;
using GameGUI.Windows.HeroInfo;
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Gear
{
    public class GearStats : MonoBehaviour
    {
        [SerializeField] private HeroStat _attributePrefab;
        [SerializeField] private Sprite[] _statSprites;
        private bool _horizontal;

        void Awake()
        {
            // The template row stays hidden; each clone is activated on its own.
            _attributePrefab.gameObject.SetActive(false);
        }

        public static GearStats prefab()
        {
            return Resources.Load<GearStats>("GUI/Widgets/GearItemStats");
        }


        public void asHorizontal()
        {
            // DestroyImmediate rather than Destroy, so the grid group is removed before the
            // horizontal group is added in the same call.
            DestroyImmediate(GetComponent<GridLayoutGroup>());
            gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 20.0f;
            _horizontal = true;
        }

        public void update(List<ItemAttribute> attributes, float heroCrit)
        {
            var parent = _attributePrefab.transform.parent;
            // Every sibling of the template is removed, so only rows from this call remain.
            foreach (Transform child in parent)
            {
                if (child != _attributePrefab.transform)
                {
                    SceneUtils.disableDestroy(child);
                }
            }
            foreach (var kv in Utils.getEnumValues<ItemAttribute.Param>())
            {
                addAttribute(attributes, kv, heroCrit);
            }
        }

        private void addAttribute(List<ItemAttribute> attributes, ItemAttribute.Param param, float heroCrit)
        {
            // The icon is the first sprite whose name contains "icons_" followed by the param
            // name.
            var sprite = Utils.find(_statSprites, item => item.name.Contains("icons_" + param));
            var attribute = attributes.Find(item => item.param == param);
            if (attribute != null)
            {
                var stat = GUIUtils.dupe(_attributePrefab);
                bool isCrit = param == ItemAttribute.Param.crit;
                Color statsColor = _horizontal ? Color.white : GUIConstant.ColorInfo;
                stat.init(statsColor, statsColor, Color.white, sprite, isCrit);
                stat.showStat(attribute.value);
                if (_horizontal)
                {
                    // Horizontal rows prefix the formatted value with a plus sign.
                    stat.value.text = string.Format("+{0}", stat.value.text);
                }
                stat.attachPopup(toStatName(param));
                stat.hideCompare();
                stat.gameObject.SetActive(true);
            }
        }


        private const string BaseDamage = "BaseDamage";
        private const string BaseHealth = "BaseMaxHealth";
        private const string BaseCrit = "BaseCritChance";


        /// <summary>
        /// Maps a param to the stat name used for the popup; any other param throws.
        /// </summary>
        private static string toStatName(ItemAttribute.Param param)
        {
            switch (param)
            {
                case ItemAttribute.Param.d: return BaseDamage;
                case ItemAttribute.Param.hp: return BaseHealth;
                case ItemAttribute.Param.crit: return BaseCrit;
            }
            throw new ArgumentOutOfRangeException();
        }
    }
}
