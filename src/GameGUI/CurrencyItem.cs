/*
 * One currency counter: show picks the icon, set writes a value at once, and update animates from
 * an old value to a new one while showing a signed difference. A set or update first stops any
 * running number animation, so only one animation ever writes the value text. valueShown reads the
 * value back from that text.
 */
using System;
using Common;
using Core;
using GameGUI.Animations;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class CurrencyItem : GUIView
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Image _iconOverlay;
        [SerializeField] private Image _background;
        [SerializeField] private Sprite _leftCornerCutBackground;
        [SerializeField] private Text _value;
        [SerializeField] private Text _diff;
        [SerializeField] private Animator _animator;
        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();

        protected override void Awake()
        {
            base.Awake();
            // The difference label gets its own canvas sort order so it draws above neighbouring
            // widgets.
            _diff.GetComponent<Canvas>().sort(GUIConstant.Sorting.CurrencyDiff);
        }

        /// <summary>
        /// Accepts only single-currency types. A combined mask or none throws.
        /// </summary>
        public void show(Currency.Type type)
        {
            Sprite iconSprite = null;
            switch (type)
            {
                case Currency.Type.gold:
                    iconSprite = GUIConstant.SpriteGold;
                    break;
                case Currency.Type.premium:
                    iconSprite = GUIConstant.SpritePremium;
                    break;
                case Currency.Type.vip_points:
                    iconSprite = GUIConstant.SpriteVip;
                    break;
                case Currency.Type.battle_points:
                    iconSprite = GUIConstant.SpriteBattlePoints;
                    // Battle points also swap in the corner-cut background.
                    _background.sprite = _leftCornerCutBackground;
                    break;
                case Currency.Type.autobattle_points:
                    iconSprite = GUIConstant.SpriteAutoBattlePoints;
                    break;
                case Currency.Type.clan_points:
                    iconSprite = GUIConstant.SpriteClanPoints;
                    break;
                case Currency.Type.clan_rating:
                    iconSprite = GUIConstant.SpriteClanRating;
                    break;
                case Currency.Type.tech_points:
                    iconSprite = GUIConstant.SpriteTechPoints;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            _icon.sprite = _iconOverlay.sprite = iconSprite;
        }

        public void update(int valueWas, int valueNow)
        {
            int diff = valueNow - valueWas;
            // Positive diffs get a "+". For update(1000, 1100) the text is "+100", and for
            // update(1000, 900) it is "-100", because the minus comes from the number itself.
            _diff.text = (Mathf.Sign(diff) > 0 ? "+" : string.Empty) + diff;
            // The text starts at the old value, and the animation then counts it to the new value
            // after a 0.5 delay.
            _value.text = valueWas.ToString();
            // Stops any running tween on the value so two animations never write the same text.
            _guiAnimation.instance.stopAnimationRecursive(_value.gameObject);
            var setting = new NumberAdditionSettings
            {
                target = _value.gameObject,
                from = valueWas,
                to = valueNow,
                delay = .5f,
                easeType = iTween.EaseType.easeOutExpo,
                onChange = value => _value.text = Utils.roundFloat(value).ToString()
            };
            _guiAnimation.instance.changeNumber(setting);
            // The animator gets the signed diff, so its transitions can tell a gain from a loss.
            _animator.SetInteger("Diff", diff);
            _animator.SetTrigger("DiffTrigger");
            RectTransform rect = _diff.rectTransform;
            // Moves the diff label left by half its own width plus 40 units, so a wider number
            // shifts it further left.
            rect.anchoredPosition = new Vector2(- rect.rect.width / 2 - 40, rect.anchoredPosition.y);
        }

        public void set(int value)
        {
            _guiAnimation.instance.stopAnimationRecursive(_value.gameObject);
            _value.text = value.ToString();
        }

        /// <summary>
        /// Parses whatever is displayed, including an in-between animated number. Text that does
        /// not parse gives 0.
        /// </summary>
        public int valueShown()
        {
            int.TryParse(_value.text, out int result);
            return result;
        }

        /// <summary>
        /// Editor context-menu hooks that play a gain and a loss of 100 from 1000.
        /// </summary>
        [ContextMenu("Test income")]
        private void testIncome()
        {
            update(1000, 1100);
        }

        [ContextMenu("Test decrease")]
        private void testDecrease()
        {
            update(1000, 900);
        }
        
    }
}
