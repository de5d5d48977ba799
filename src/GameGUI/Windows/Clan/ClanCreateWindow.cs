/*
 * Lets a player create a clan and, in edit mode, change an existing one. The choices are a logo
 * built from background, emblem and two colour grids, a public or private type, a country flag,
 * and minimum rating and power. initImages fills the four icon grids from template lists and
 * preselects defaults. setEditMode uses those grids to restore a clan's saved avatar, so it must
 * run after initImages. Clicking a grid item updates the preview logo, recolours the matching
 * shape grid and unselects the other items of that grid. The create, edit and delete buttons pack
 * the current choices into ClanCreateParams and raise onCreate, onEdit or onDelete, and
 * _isBtnPress blocks a second press.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.Server.Clan;
using Game.Auxiliary;
using UnityEngine;
using UnityEngine.UI;
using GOInnerClanInfo = Data.GameObjects.Clan.GOInnerClanInfo;

namespace GameGUI.Windows.Clan
{
	public class ClanCreateWindow : GUIDialog
	{
		private const int MaxImgColumn = 9;

		private const int LabelHeight = 120;

		private const string Clan_create_unavailable = "clan_create_unavailable";

		private const string Collection_power = "collection_power";

		private const string Player_rating = "player_rating";

		[SerializeField]
		private Text _windowName;

		[SerializeField]
		private ClanIconItem _currentLogo;

		[SerializeField]
		private InputField _clanNameInput;

		[SerializeField]
		private Text _clanName;

		[SerializeField]
		private PayElement _createButton;

		[SerializeField]
		private Button _lockCreateButton;

		[SerializeField]
		private Button _editButton;

		[SerializeField]
		private Button _deleteButton;

		[SerializeField]
		private Image _deleteButtonImg;

		[SerializeField]
		private GameObject _chaneItem;

		[SerializeField]
		private TabPanel _tabPanel;

		[SerializeField]
		private GameObject[] _tabsContent;

		[SerializeField]
		private ClanIconItem _gridItem;

		[SerializeField]
		private GridLayoutGroup _backImgContainer;

		[SerializeField]
		private GridLayoutGroup _colorBackImgContainer;

		[SerializeField]
		private GridLayoutGroup _emblemImgContainer;

        [SerializeField]
		private LayoutElement _emblemLayout;

		[SerializeField]
		private GridLayoutGroup _colorEmblemImgContainer;

		[SerializeField]
		private TabPanel _accessToggle;

		[SerializeField]
		private InputField _ratingInput;

		[SerializeField]
		private InputField _powerInput;

		[SerializeField]
		private Button _ratingIcon;

		[SerializeField]
		private Button _powerIcon;

		[SerializeField]
		private ClanFlagList _countryFlags;

		/// <summary>
		/// Set by the caller. When true, the delete button only shows a tooltip, and setEditMode
		/// gives it the locked sprite.
		/// </summary>
		public bool isClanInWar;

		private List<ClanImages.ColourTemplate> _colorHexList;

		private List<ClanImages.ImageTemplate> _emblemsNameList;

		private List<ClanImages.ImageTemplate> _backgroundNameList;

		private List<ClanIconItem> _backIcons;

		private List<ClanIconItem> _backColorIcons;

		private List<ClanIconItem> _emblemIcons;

		private List<ClanIconItem> _emblemColorIcons;

		/// <summary>
		/// Starts as public in initToggled and then follows the access toggle: index 0 means public
		/// and any other index means private.
		/// </summary>
		private ClanType _selectedClanType;

		/// <summary>
		/// Guards the create, edit and delete handlers against repeat presses. Only the delete path
		/// clears it again, from its confirmation box's onClosing.
		/// </summary>
		private bool _isBtnPress;

		private RecompenseHelper _price;

		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		/// <summary>
		/// Setter only: the price goes straight to the create button as its required cost.
		/// </summary>
		public RecompenseHelper price
		{
			set
			{
				_createButton.required = value;
			}
		}

		public event Action<ClanCreateParams> onCreate;

		public event Action<ClanCreateParams> onEdit;

		public event Action onDelete;

		protected override void Awake()
		{
			base.Awake();
			initTabPanel();
			changeTab(0);
			initToggled();
			_ratingInput.text = "0";
			_powerInput.text = "0";
			_isBtnPress = false;
			loadingActive = false;
			// Until a name is typed, the locked button takes the create button's place;
			// unlockCreateButton swaps them each time the name field changes.
			_lockCreateButton.gameObject.SetActive(true);
			_createButton.gameObject.SetActive(false);
			PayElement createButton = _createButton;
			// Delegate.Combine adds this handler to any already on the pay button instead of
			// replacing them. It runs only after the pay element's own check succeeds, and it
			// sends the typed name, access type, logo id, flag and the raw rating and power texts.
			createButton.onClickedCheckSuccess = (Action)Delegate.Combine(createButton.onClickedCheckSuccess, (Action)delegate
			{
				if (!_isBtnPress)
				{
					_isBtnPress = true;
					loadingActive = true;
					onCreate(new ClanCreateParams(_clanNameInput.text, _selectedClanType, _currentLogo.formattedId, _countryFlags.selectedFlag, _ratingInput.text, _powerInput.text));
				}
			});
			_lockCreateButton.onClick.AddListener(delegate
			{
				Tooltip.show("clan_create_unavailable", _lockCreateButton);
			});
			// Edit sends the name label's text rather than the input field, because setEditMode
			// hides the input and shows the name as a read-only label.
			_editButton.onClick.RemoveAllListeners();
			_editButton.onClick.AddListener(delegate
			{
				if (!_isBtnPress)
				{
					_isBtnPress = true;
					onEdit(new ClanCreateParams(_clanName.text, _selectedClanType, _currentLogo.formattedId, _countryFlags.selectedFlag, _ratingInput.text, _powerInput.text));
					loadingActive = true;
				}
			});
			_deleteButton.onClick.RemoveAllListeners();
			_deleteButton.onClick.AddListener(delegate
			{
				// While the clan is at war, the press only shows a tooltip. Otherwise a
				// confirmation box opens: onDelete fires and the window closes only on OK, and the
				// box's onClosing clears _isBtnPress so delete can be pressed again.
				if (!isClanInWar)
				{
					if (!_isBtnPress)
					{
						_isBtnPress = true;
						MessageBoxWindow messageBoxWindow = SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.DeleteClan);
						messageBoxWindow.onOk += delegate
						{
							if (onDelete != null)
							{
								onDelete();
							}
							close();
						};
						messageBoxWindow.onClosing += delegate
						{
							_isBtnPress = false;
						};
					}
				}
				else
				{
					Tooltip.show("clan_in_war", _deleteButton);
				}
			});
			_ratingIcon.onClick.AddListener(delegate
			{
				Tooltip.show("player_rating", _ratingIcon);
			});
			_powerIcon.onClick.AddListener(delegate
			{
				Tooltip.show("collection_power", _powerIcon);
			});
			_clanNameInput.onValueChanged.AddListener(delegate
			{
				unlockCreateButton();
			});
		}

		/// <summary>
		/// A null or empty name shows the locked button; any non-empty text, even spaces, shows the
		/// pay button.
		/// </summary>
		private void unlockCreateButton()
		{
			bool flag = !string.IsNullOrEmpty(this._clanNameInput.text);
			this._lockCreateButton.gameObject.SetActive(!flag);
			this._createButton.gameObject.SetActive(flag);
		}

		/// <summary>
		/// Creates one icon per background template in list order, so an index into _backIcons
		/// matches the template's index.
		/// </summary>
		private void fillBackIcons()
		{
			_backIcons = new List<ClanIconItem>();
			foreach (ClanImages.ImageTemplate backgroundName in _backgroundNameList)
			{
				_backIcons.Add(createGridItem(ImageType.Background, backgroundName.id));
			}
		}

		private void fillEmblemIcons()
		{
			_emblemIcons = new List<ClanIconItem>();
			foreach (ClanImages.ImageTemplate emblemsName in _emblemsNameList)
			{
				_emblemIcons.Add(createGridItem(ImageType.Emblem, emblemsName.id));
			}
			// Sizes the emblem tab to its rows: icon count times row pitch, divided by nine
			// columns, plus 120. E.g. 18 emblems with cell height 100 and spacing 10 give
			// 18*110/9+120 = 340. The division is not rounded up, so 19 emblems give about 352.
			_emblemLayout.preferredHeight = ((float)_emblemIcons.Count * (_emblemImgContainer.cellSize.y + _emblemImgContainer.spacing.y) / 9f + 120f);
		}

		private void fillColorIcons()
		{
			// Each colour template yields two icons, one in the background-colour grid and one in
			// the emblem-colour grid, so both lists have the colour count and the same order.
			_backColorIcons = new List<ClanIconItem>();
			_emblemColorIcons = new List<ClanIconItem>();
			foreach (ClanImages.ColourTemplate colorHex in _colorHexList)
			{
				_backColorIcons.Add(createGridItem(ImageType.BackColor, colorHex.id));
				_emblemColorIcons.Add(createGridItem(ImageType.EmblemColor, colorHex.id));
			}
		}

		private void fillCountryList(List<string> countriesList)
		{
			_countryFlags.updateFlagList(countriesList);
		}

		/// <summary>
		/// Clones the _gridItem template under the grid for the given type, activates it,
		/// subscribes OnClickGridItem to its click and initialises it with type and id. A type
		/// outside the four cases leaves the parent null.
		/// </summary>
		private ClanIconItem createGridItem(ImageType imageType, string id)
		{
			Transform parent = null;
			switch (imageType)
			{
			case ImageType.Background:
				parent = _backImgContainer.transform;
				break;
			case ImageType.BackColor:
				parent = _colorBackImgContainer.transform;
				break;
			case ImageType.Emblem:
				parent = _emblemImgContainer.transform;
				break;
			case ImageType.EmblemColor:
				parent = _colorEmblemImgContainer.transform;
				break;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(_gridItem.gameObject, parent);
			gameObject.transform.localScale = Vector3.one;
			gameObject.SetActive(true);
			ClanIconItem component = gameObject.GetComponent<ClanIconItem>();
			component.ClickGridItem += OnClickGridItem;
			component.init(imageType, id);
			return component;
		}

		/// <summary>
		/// The preview logo takes the clicked part first. Picking a background colour repaints
		/// every background icon with that colour id, and picking an emblem colour repaints every
		/// emblem icon, so the shape grids preview the chosen colour. Then the rest of the clicked
		/// grid is unselected.
		/// </summary>
		private void OnClickGridItem(ImageType imageType, string id)
		{
			_currentLogo.changeLogo(imageType, id);
			if (imageType == ImageType.BackColor)
			{
				foreach (ClanIconItem backIcon in _backIcons)
				{
					backIcon.changeItemColor(id);
				}
			}
			if (imageType == ImageType.EmblemColor)
			{
				foreach (ClanIconItem emblemIcon in _emblemIcons)
				{
					emblemIcon.changeItemColor(id);
				}
			}
			unSelectedItems(imageType, id);
		}

		/// <summary>
		/// Takes one index per grid. Any negative index, such as -1 from a failed FindIndex, falls
		/// back to item 0. An index past the end of a list throws, so the lists must already be
		/// filled.
		/// </summary>
		private void selectAvatarElements(int back, int emblem, int backColor, int emblemColor)
		{
			_backIcons[(back > -1) ? back : 0].selectItem(ImageType.Background);
			_emblemIcons[(emblem > -1) ? emblem : 0].selectItem(ImageType.Emblem);
			_backColorIcons[(backColor > -1) ? backColor : 0].selectItem(ImageType.BackColor);
			_emblemColorIcons[(emblemColor > -1) ? emblemColor : 0].selectItem(ImageType.EmblemColor);
		}

		private void selectFlag(string flagId)
		{
			_countryFlags.selectFlag(flagId);
		}

		/// <summary>
		/// Clears the selection only in the clicked item's grid: each item whose name differs from
		/// id is unselected, so at most the matching one stays selected.
		/// </summary>
		private void unSelectedItems(ImageType imageType, string id)
		{
			switch (imageType)
			{
			case ImageType.Background:
				using (List<ClanIconItem>.Enumerator enumerator = _backIcons.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ClanIconItem current = enumerator.Current;
						if (current.name != id)
						{
							current.unSelectItem();
						}
					}
					break;
				}
			case ImageType.Emblem:
				using (List<ClanIconItem>.Enumerator enumerator2 = _emblemIcons.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						ClanIconItem current2 = enumerator2.Current;
						if (current2.name != id)
						{
							current2.unSelectItem();
						}
					}
					break;
				}
			case ImageType.BackColor:
				using (List<ClanIconItem>.Enumerator enumerator3 = _backColorIcons.GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						ClanIconItem current3 = enumerator3.Current;
						if (current3.name != id)
						{
							current3.unSelectItem();
						}
					}
					break;
				}
			case ImageType.EmblemColor:
				{
					using (List<ClanIconItem>.Enumerator enumerator4 = _emblemColorIcons.GetEnumerator())
					{
						while (enumerator4.MoveNext())
						{
							ClanIconItem current4 = enumerator4.Current;
							if (current4.name != id)
							{
								current4.unSelectItem();
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds three tabs in this order: background, emblem and other. Their indexes must line
		/// up with the entries of _tabsContent that changeTab switches.
		/// </summary>
		private void initTabPanel()
		{
			List<string> list = new List<string>
			{
				_localization.instance.localizedOrKey("dialog/clan_create/background_select"),
				_localization.instance.localizedOrKey("dialog/clan_create/emblem_select"),
				_localization.instance.localizedOrKey("dialog/clan_create/tab/other")
			};
			_tabPanel.init(list.ToArray());
			_tabPanel.current = 0;
			_tabPanel.onSelected += changeTab;
		}

		/// <summary>
		/// Hides every tab content, then shows the one at index; an index outside _tabsContent
		/// throws.
		/// </summary>
		private void changeTab(int index)
		{
			GameObject[] tabsContent = _tabsContent;
			foreach (GameObject gameObject in tabsContent)
			{
				gameObject.SetActive(false);
			}
			_tabsContent[index].SetActive(true);
		}

		/// <summary>
		/// Index 0 is public and 1 is private, matching changeAcces. The type starts as public
		/// without waiting for a toggle event.
		/// </summary>
		private void initToggled()
		{
			List<string> list = new List<string>
			{
				_localization.instance.localizedOrKey("dialog/clan_create/type/toggle/public"),
				_localization.instance.localizedOrKey("dialog/clan_create/type/toggle/private")
			};
			_accessToggle.init(list.ToArray());
			_accessToggle.current = 0;
			_accessToggle.onSelected += changeAcces;
			_selectedClanType = ClanType.tpublic;
		}

		private void changeAcces(int index)
		{
			_selectedClanType = ((index == 0) ? ClanType.tpublic : ClanType.tprivate);
		}

		/// <summary>
		/// Stores the template lists and builds all grids. It then preselects the first background,
		/// first emblem, first background colour and the last colour for the emblem. Every grid
		/// must hold at least one item, since the preselection reads index 0 or the last colour.
		/// </summary>
		public void initImages(List<ClanImages.ColourTemplate> colorsList, List<ClanImages.ImageTemplate> emblemList, List<ClanImages.ImageTemplate> backList, List<string> countriesList, string country)
		{
			_colorHexList = colorsList;
			_backgroundNameList = backList;
			_emblemsNameList = emblemList;
			fillBackIcons();
			fillColorIcons();
			fillEmblemIcons();
			fillCountryList(countriesList);
			selectAvatarElements(0, 0, 0, _colorHexList.Count - 1);
			selectFlag(country);
		}

		/// <summary>
		/// Turns the form into an edit form for clanInfo: the name becomes a read-only label, both
		/// create buttons are hidden and _chaneItem is shown. A private clan puts the access toggle
		/// on index 1.
		/// </summary>
		public void setEditMode(GOInnerClanInfo clanInfo)
		{
			_windowName.text = _localization.instance.localizedOrKey("dialog/clan_edit/title");
			_clanName.gameObject.SetActive(true);
			_clanNameInput.gameObject.SetActive(false);
			_createButton.gameObject.SetActive(false);
			_lockCreateButton.gameObject.SetActive(false);
			_chaneItem.gameObject.SetActive(true);
			_clanName.text = clanInfo.name;
			_accessToggle.current = ((clanInfo.type == Data.GameObjects.Clan.ClanType.tprivate) ? 1 : 0);
			// The saved avatar has four ';'-separated parts: background, background colour, emblem
			// and emblem colour. The background colour is matched on elementId and the others on
			// item name; a part that matches nothing selects item 0. A string without exactly four
			// parts leaves the current selection unchanged.
			string[] array = clanInfo.avatar.Split(';');
			if (array.Length == 4)
			{
				selectAvatarElements(_backIcons.FindIndex((ClanIconItem x) => x.name == array[0]), _emblemIcons.FindIndex((ClanIconItem x) => x.name == array[2]), _backColorIcons.FindIndex((ClanIconItem x) => x.elementId == array[1]), _emblemColorIcons.FindIndex((ClanIconItem x) => x.name == array[3]));
			}
			// The flag is reselected only when the region differs from the current selection.
			if (_countryFlags.selectedFlag != clanInfo.region)
			{
				selectFlag(clanInfo.region);
			}
			if (isClanInWar)
			{
				_deleteButtonImg.sprite = GUIConstant.ButtonLocked;
			}
			// The minimums are shown as text, and the edit handler sends them back as text.
			_ratingInput.text = clanInfo.min_rating.ToString();
			_powerInput.text = clanInfo.min_power.ToString();
		}
	}
}
