/*
 * Carousel cell that shows a player hero's portrait and forwards clicks to its list.
 * SetEnvironment wires in the list's view model, the click callbacks and the notification
 * callback. Init then fills the cell with a hero, so SetEnvironment must run first for the
 * notification to be added. Clear, Dispose and onHeroClicked are empty hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using Common;

using Data;
using Data.GameObjects;

using GameGUI.ListView;

namespace GameGUI
{
	public class HeroCarouselPortrait: HeroPortrait, ICarouselItem<PlayerHero>, IDisposable
	{
		[SerializeField]
		protected ItemsListView.ClickType clickableItem = ItemsListView.ClickType.None;

		protected ItemsListViewModel<PlayerHero> _teamViewModel;
		protected Action<object, GameObject> _addUpgradeNotification;

		public PlayerHero Data { get; set; }
		public RectTransform Rect { get { return (RectTransform)transform; } }

		public void SetEnvironment(ItemsListViewModel<PlayerHero> teamViewModel, Action<object> onClicked, Action<object> onItemDoubleClicked, Action<object, GameObject> addUpgradeNotification)
		{
			_teamViewModel = teamViewModel;
			_addUpgradeNotification = addUpgradeNotification;

			var btn = GetComponent<ButtonExtended>();
			btn.interactable = true;

			// The handlers read Data when clicked, so they follow the hero from the latest Init;
			// each call to this method adds further handlers with +=.
			if (clickableItem.checkFlag(ItemsListView.ClickType.Click))
			{
				btn.onClickSingle += () =>
				{
					onClicked(Data);

					onHeroClicked();
				};
			}
			if (clickableItem.checkFlag(ItemsListView.ClickType.DoubleClick))
			{
				btn.onClickDouble += () =>
				{
					onItemDoubleClicked(Data);
				};
			}
		}

		public virtual void Init(PlayerHero data)
		{
			Data = data;

			clearPortraitMaterial();
			clearRibbonMaterial();

			//update hero widgets
			this.initFromCast(Data, HeroPortraitSize.MediumSmall);

			//add notification
			if (_addUpgradeNotification != null)
			{
				_addUpgradeNotification(data, gameObject);
			}
		}

		public virtual void Clear()
		{}

		public virtual void Dispose()
		{}

		protected virtual void onHeroClicked()
		{}
	}
}
