/*
 * Clan icon cell that serves two roles. As a picker cell, init shows either a colour swatch or a
 * background or emblem sprite for one element id, and wires its button to select the cell and
 * raise ClickGridItem with that id. As an avatar preview, updateAvatar splits a
 * semicolon-separated four-part id into background, back colour, emblem and emblem colour.
 * changeLogo replaces one part and records it, so formattedId can rebuild the string in that same
 * order.
 */
using System;
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
	public class ClanIconItem : MonoBehaviour
	{
		[SerializeField]
		private Image _borderImage;

		[SerializeField]
		private Image _backImage;

		[SerializeField]
		private Image _gameImage;

		[SerializeField]
		private Button _button;

		[SerializeField]
		private GameObject _checked;

		private string _elementId;

		private LazyInjection<IClanHelper> _clanHelper = new LazyInjection<IClanHelper>();

		public event Action<ImageType, string> ClickGridItem;

		public string formattedId
		{
			get
			{
				return string.Format("{0};{1};{2};{3}", new object[]
				{
					this._selectedElements[ImageType.Background],
					this._selectedElements[ImageType.BackColor],
					this._selectedElements[ImageType.Emblem],
					this._selectedElements[ImageType.EmblemColor]
				});
			}
		}

		public Color backColor
		{
			get
			{
				return this._backImage.color;
			}
		}

		public string elementId
		{
			get
			{
				return this._elementId;
			}
		}

		public void init(ImageType imageType, string elementId)
		{
			// The GameObject name is set to the id because selectItem reports base.name rather
			// than _elementId.
			base.name = elementId;
			this._elementId = elementId;
			if (imageType == ImageType.BackColor || imageType == ImageType.EmblemColor)
			{
				this._backImage.color = this._clanHelper.instance.getColor(elementId);
				// Colour cells hide the emblem image and show only the tinted back image.
				this._gameImage.gameObject.SetActive(false);
			}
			else
			{
				if (imageType == ImageType.Background)
				{
					this._gameImage.sprite = this._clanHelper.instance.getBackgroundSprite(elementId);
				}
				if (imageType == ImageType.Emblem)
				{
					this._gameImage.sprite = this._clanHelper.instance.getEmblemSprite(elementId);
				}
			}
			// The handler captures the imageType passed to this call.
			this._button.onClick.AddListener(delegate()
			{
				this.activeItem(imageType);
			});
		}

		public void updateAvatar(string avatarId)
		{
			string[] array = avatarId.Split(new char[]
			{
				';'
			}, StringSplitOptions.RemoveEmptyEntries);
			// Any other part count hides the preview, including when empty segments are dropped by
			// RemoveEmptyEntries; for example "a;;c;d" gives three parts.
			if (array.Length == 4)
			{
				base.gameObject.SetActive(true);
				Sprite backgroundSprite = this._clanHelper.instance.getBackgroundSprite(array[0]);
				// The fourth part tints both the border and the emblem, here and in changeLogo.
				Color color = this._clanHelper.instance.getColor(array[3]);
				this._borderImage.sprite = backgroundSprite;
				this._borderImage.color = color;
				this._backImage.sprite = backgroundSprite;
				this._backImage.color = this._clanHelper.instance.getColor(array[1]);
				this._gameImage.sprite = this._clanHelper.instance.getEmblemSprite(array[2]);
				this._gameImage.color = color;
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}

		public void changeLogo(ImageType imageType, string elementId)
		{
			switch (imageType)
			{
			case ImageType.Background:
			{
				Sprite backgroundSprite = this._clanHelper.instance.getBackgroundSprite(elementId);
				this._borderImage.sprite = backgroundSprite;
				this._backImage.sprite = backgroundSprite;
				break;
			}
			case ImageType.Emblem:
				this._gameImage.sprite = this._clanHelper.instance.getEmblemSprite(elementId);
				break;
			case ImageType.BackColor:
				this._backImage.color = this._clanHelper.instance.getColor(elementId);
				break;
			case ImageType.EmblemColor:
				this._gameImage.color = this._clanHelper.instance.getColor(elementId);
				this._borderImage.color = this._clanHelper.instance.getColor(elementId);
				break;
			}
			// Recording here is what feeds formattedId; updateAvatar records nothing. For example,
			// after only changeLogo(Emblem, "e1"), formattedId is ";;e1;".
			this._selectedElements[imageType] = elementId;
		}

		public void changeItemColor(string id)
		{
			this._gameImage.color = this._clanHelper.instance.getColor(id);
		}

		public void selectItem(ImageType imageType)
		{
			// Selection reuses the border image, so it overwrites any colour set by updateAvatar
			// or changeLogo until unSelectItem resets it to white.
			this._borderImage.color = GUIConstant.CheckedElement;
			this._checked.SetActive(true);
			if (this.ClickGridItem != null)
			{
				this.ClickGridItem.Invoke(imageType, base.name);
			}
		}

		public void unSelectItem()
		{
			this._borderImage.color = Color.white;
			this._checked.SetActive(false);
		}

		private void activeItem(ImageType imageType)
		{
			this.selectItem(imageType);
		}

		/// <summary>
		/// Preloaded with every key so the indexer in formattedId never hits a missing key.
		/// </summary>
		private Dictionary<ImageType, string> _selectedElements = new Dictionary<ImageType, string>
		{
			{
				ImageType.Background,
				string.Empty
			},
			{
				ImageType.BackColor,
				string.Empty
			},
			{
				ImageType.Emblem,
				string.Empty
			},
			{
				ImageType.EmblemColor,
				string.Empty
			}
		};
	}
}
