using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Game;
using Game.TechTree;
using GameGUI.Windows.TechTree;
using UnityEngine;

namespace GameGUI
{
	/// <summary>
	/// Ship screen: shows one ship's tech tree with its crew, the player's own or, locked, another
	/// player's; cabins open the buff upgrade window.
	/// </summary>
	public class TechTreeScreen : GUIScreen
	{
		[SerializeField] private ShipInfoWindow _shipInfoWindow;

		private readonly LazyInjection<ITechTreeModel> _techTreeModel = new LazyInjection<ITechTreeModel>();

		public event Action onSetTechTree;

		public GOTechTree techTree { get; private set; }
		public List<GOMissionHero> team { get; private set; }
		public bool isLocked { get; private set; }

		public override UIMode uiMode => UIMode.Ship;

		/// <summary>
		/// Opens the player's own ship with the defenders as its crew.
		/// </summary>
		public static void openPlayerShip()
		{
			var state = TheGame.ioc.getClass<IPlayerState>().state;
			var defenders = state.defenders == null || state.defenders.team == null
				? new List<GOMissionHero>()
				: state.defenders.team.ConvertAll<GOMissionHero>(hero => hero);
			TheGame.ioc.getClass<IGUIManager>().openScreen<TechTreeScreen>(state.tech_tree.ident,
				screen => screen.setShipInfo(state.tech_tree, defenders, false));
		}

		protected override void Awake()
		{
			base.Awake();
			_shipInfoWindow.onCloseButton += guiManager.instance.openPreviousScreen;
			_shipInfoWindow.tryChangeName += name => _techTreeModel.instance.changeShipName(name);
			_techTreeModel.instance.onShipUpdate += onShipUpdate;
		}

		protected override void OnDestroy()
		{
			_techTreeModel.instance.onShipUpdate -= onShipUpdate;
			base.OnDestroy();
		}

		/// <summary>
		/// The player's own ship shows its name and cabins again after each change of the player's tech tree.
		/// </summary>
		private void onShipUpdate()
		{
			if (isLocked || techTree == null) return;
			setShipInfo(TheGame.ioc.getClass<IPlayerState>().state.tech_tree, team, isLocked);
		}

		public void setShipInfo(GOTechTree techTree, List<GOMissionHero> team, bool isLocked)
		{
			this.techTree = techTree;
			this.team = team;
			this.isLocked = isLocked;
			_shipInfoWindow.setLocked(isLocked);
			_shipInfoWindow.changeShopVisible(!isLocked);
			if (string.IsNullOrEmpty(techTree.ship_name))
				_shipInfoWindow.changeShipName(techTree.ident);
			else
				_shipInfoWindow.changeShipName(techTree.ship_name, false);
			onSetTechTree?.Invoke();
		}

		public void openUpgradeBuff(string buffName)
		{
			var presenter = IoCHelper.instantiate<TechTreePresenter>();
			presenter.updateUpgradeWindow(buffName, techTree, isLocked);
		}
	}
}
