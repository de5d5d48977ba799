/*
 * Displays one reward: an icon, an amount, an optional additional amount, an optional tier label
 * and background, and a tooltip that opens when the item is tapped. init runs first. It sets the
 * sprite, sizes text and icon by Visual, stores the visual and item id, shows a background, places
 * the item among its siblings and attaches the tooltip button. update then writes the amounts,
 * using the stored visual to decide on the plus-sign object. showTier creates the tier label on
 * first use by copying the main text.
 */
using System.Collections.Generic;
using Platform;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

namespace GameGUI
{
	public class RewardItem : GUIView
	{
		/// <summary>
		/// These are the font sizes init applies for the Normal, Primary and Secondary visuals.
		/// </summary>
		public const int NormalTextSize = 52;
		public const int PrimaryTextSize = 60;
		public const int SecondaryTextSize = 50;

		[SerializeField] Image _image;
		[SerializeField] GameObject _toolTipRect;
		[SerializeField] Image _backgroundSmall;
		[SerializeField] Image _backgroundLarge;
		[SerializeField] GameObject _plusSign;
		[SerializeField] protected TextMeshProUGUI _text;
		[SerializeField] Text _textAdditional;
		[SerializeField] bool _showPlusSign;

		/// <summary>
		/// The tier label is built on the first showTier call and reused by every later call.
		/// </summary>
		TextMeshProUGUI _textTier;

		Visual _visual;

		RectTransform _imageRect;
		string _itemId;

		public Image image { get { return _image; } }
		public RectTransform imageRect { get { return _imageRect; } }

		public int textSize { set { _text.fontSize = value; } }

		public Color textColor { set { _text.color = value; } }
		public Color additionalTextColor { set { _textAdditional.color = value; } }

		public string text
		{
			get { return _text.text; }
			set { _text.text = value; }
		}

		public string ItemId { get { return _itemId; } }

		public Game.Auxiliary.Recompense type;

		protected override void Awake()
		{
			base.Awake();

			_imageRect = _image.GetComponent<RectTransform>();

			// The additional amount takes the VIP rewards colour from the GUI settings.
			_textAdditional.color = GUIConstant.settings.miscellaniosColors.vipRewardsColor;
		}

		public void init(Sprite sprite, int siblingIndex, string itemId, Tooltip.Type type
			, Visual visual = Visual.Normal, Background showBackground = Background.None)
		{
			_image.sprite = sprite;
			
			// DontTouch matches no case, so font size, icon scale and layout keep their prefab
			// values.
			switch(visual)
			{
				case Visual.Normal:
					_text.fontSize = NormalTextSize;
					_image.transform.localScale = Vector3.one;
					SceneUtils.getOrAddComponent<LayoutElement>(gameObject).preferredHeight = 80f;
					break;
				
				case Visual.Primary:
					_text.fontSize = _textAdditional.fontSize = PrimaryTextSize;
					_image.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
					SceneUtils.getOrAddComponent<LayoutElement>(_image.transform.parent.gameObject).preferredWidth = 100f;
					SceneUtils.getOrAddComponent<LayoutElement>(gameObject).preferredHeight = 100f;
					break;
				
				case Visual.Secondary:
					_text.fontSize = SecondaryTextSize;
					_image.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
					SceneUtils.getOrAddComponent<LayoutElement>(_image.transform.parent.gameObject).preferredWidth = 75f;
					// Unlike the other cases, this one expects a LayoutElement to exist already on
					// this object rather than adding one.
					GetComponent<LayoutElement>().preferredHeight = 60;
					break;
			}

			_visual = visual;
			_itemId = itemId;

			// This call can only turn a background on; Background.None leaves both as they are.
			updateBackground(showBackground);

			transform.SetSiblingIndex(siblingIndex);

			createTooltip(type, itemId);
		}

		public void update(int value, string rewardFormat = null, int valueAdditional = 0)
		{
			// A non-empty rewardFormat replaces the plus-sign form entirely. For example, "x{0}"
			// with 5 gives "x5" even when _showPlusSign is set.
			var valueString = _showPlusSign ? addPlusSign(value) : value.ToString();
			if (!string.IsNullOrEmpty(rewardFormat))
			{
				valueString = string.Format(rewardFormat, value);
			}
			
			update(valueString, valueAdditional);
		}

		public void update(string value, int valueAdditional = 0)
		{
			_text.text = value;
			GUIUtils.updateEpicCopy(_text);
			// The additional text is always written with a plus, but the line below hides it when
			// the value is zero.
			_textAdditional.text = addPlusSign(valueAdditional);
			
			_textAdditional.gameObject.SetActive(valueAdditional != 0);

			if (_plusSign != null)
			{
				// The separate plus-sign object shows only for the Secondary visual.
				_plusSign.SetActive(_visual == Visual.Secondary);
			}
		}

		public void updateBackground(Background showBackground)
		{
			// No case turns a background off, so one shown by an earlier call stays active.
			switch (showBackground)
			{
				case Background.Small:
					_backgroundSmall.gameObject.SetActive(true);
					break;
				
				case Background.Large:
					_backgroundLarge.gameObject.SetActive(true);
					break;
			}
		}

		public void showTier(int tier)
		{
			showTier(tier.ToRoman());
		}

		public void showTier(List<int> tiers)
		{
			// A null or empty list leaves the tier label untouched. A list of three or more shows
			// only the first two tiers, joined by a hyphen.
			if (tiers == null || tiers.Count == 0)
			{
				return;
			}
			
			if (tiers.Count == 1)
			{
				showTier(tiers[0].ToRoman());
			}
			else
			{
				showTier(string.Format("{0}-{1}", tiers[0].ToRoman(), tiers[1].ToRoman()));
			}
		}

		string addPlusSign(object value)
		{
			return string.Format("+{0}", value);
		}

		void showTier(string tierText)
		{
			if (_textTier == null)
			{
				_textTier = createTierText();
			}
			
			_textTier.text = tierText;
			_textTier.gameObject.SetActive(true);
		}

		void createTooltip(Tooltip.Type type, string itemId)
		{
			var button = SceneUtils.getOrAddComponent<Button>(gameObject);
			// The tooltip is parented to _toolTipRect when one is assigned, otherwise to the icon.
			var tooltipParent = _toolTipRect != null ? _toolTipRect.gameObject : _image.gameObject;
			button.onClick.AddListener(() =>
			{
				var settings = new Tooltip.Settings(type, itemId, tooltipParent);
				var tooltip = guiLoader.instance.loadPanel<Tooltip>(tooltipParent.transform);
				tooltip.show(settings);
			});
		}

		TextMeshProUGUI createTierText()
		{
			// The tier label starts as a duplicate of the amount text, and any Animator copied
			// with it is destroyed immediately.
			var tierText = _text.dupe();

			var animator = tierText.GetComponent<Animator>();
			if (animator != null)
			{
				DestroyImmediate(animator);
			}

			// The label is moved under the icon and anchored at its bottom-right corner,
			// right-aligned and raised 20 units.
			tierText.defaults(_image.transform);
			tierText.fontSize = 36;
			tierText.alignment = TextAlignmentOptions.Right;
			var rect = tierText.rectTransform;
			rect.anchorMax = rect.anchorMin = new Vector2(1, 0);
			rect.pivot = new Vector2(1, 0.5f);
			rect.anchoredPosition = new Vector2(0, 20f);

			return tierText;
		}

		public enum Visual
		{
			Normal = 0,
			Primary = 1,
			Secondary = 2,
			DontTouch = 3
		}

		public enum Background
		{
			None,
			Small,
			Large
		}
	}
}
