/*
 * Holds the defenders team for the defenders screens, along with the editable copy used while
 * changing it. The constructor and a state-change track on "defenders" both run
 * onDefendersUpdated, which attaches hero game objects to the stored team and raises
 * onDefendersChanged. prepareChanges builds two list models, unlocked available heroes and the new
 * team, which swapHero and removeHero edit locally. getChangePrice compares the new team with the
 * stored one to price the change, and defendersChangeTeam sends the chosen ids to the server.
 * disposeChanges drops both lists, so methods that read _newTeamList need prepareChanges first.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.GameObjects;
using Data.Server;
using Data.Server.Battle;
using Data.Settings;
using Game;
using Game.Auxiliary;
using GameGUI.ListView;
using GameGUI.Windows.HeroCollection;
using UnityEngine;

using Math = System.Math;

namespace GameGUI.Screens {

public class DefendersScreenModelReg : IServiceInitializer {
	public void registerServices(IIoC ioc) {
		ioc.register<IDefendersScreenModel, DefendersScreenModel>();
	}
}

public class DefendersScreenModel : ServerModel, IDefendersScreenModel {
	//During model's work player can send commands on change team. So we duplicate defenders information.
	//One that stored in state, and another stored in this class. State changes with big speed during 
	//changing defenders (but this sequence doesn't depends on current screen). So we work with local varying
	//of defenders and apply result only if user agree with it.
	private readonly LazyInjection<IHeroCollectionModel> _heroesModel = new LazyInjection<IHeroCollectionModel>();

	private readonly IPlayerState _playerState;
	private readonly IGOHeroFactory _goHeroFactory;
	private readonly IGameSettingsServer _gameSettingsServer;
	private readonly ILog _log;

	/// <summary>
	/// The flag is true when the team itself changed. It is false for hero data updates and for
	/// defenders messages without a team entry.
	/// </summary>
	public event Action<bool> onDefendersChanged;
	/// <summary>
	/// Both lists stay null outside a prepareChanges/disposeChanges span, and updateHeroes skips
	/// whichever one is null.
	/// </summary>
	private ItemsListViewEventModel<PlayerHero> _availableHeroesModel;
	private ItemsListViewEventModel<PlayerHero> _newTeamList;

	public DefendersScreenModel(
		ILog log,
		Server.IServer server,
		IPlayerState playerState,
		IGOHeroFactory goHeroFactory,
		IGameSettingsServer gameSettingsServer
	) : base(log, server, true) {
		_log = log;
		_playerState = playerState;
		_goHeroFactory = goHeroFactory;
		_gameSettingsServer = gameSettingsServer;

		// Runs once with no message, so the team stored at construction gets its hero objects and
		// counts as a team change.
		onDefendersUpdated(null, null);

		stateChangeTrack("defenders", onDefendersUpdated);
	}

	/// <summary>
	/// Never null: a missing state entry yields a new empty Defenders on each call.
	/// </summary>
	public Defenders defenders { get { return _playerState.state.defenders ?? new Defenders(); } }

	private DefendersSettings.CostCoefs costCoefs { get { return _gameSettingsServer.settings.defenders.cost_coefs; } }


	public ItemsListViewEventModel<PlayerHero> availableHeroesModel {
		get { return _availableHeroesModel; }
	}

	public ItemsListViewEventModel<PlayerHero> newTeamList {
		get { return _newTeamList; }
	}

	public override void Dispose() {
		stateChangeTrackCancel("defenders", onDefendersUpdated);
		base.Dispose();
	}

	public void prepareChanges() {
		_availableHeroesModel = new ItemsListViewEventModel<PlayerHero>();
		_availableHeroesModel.sort(compareRarityFactionIdent);
		_newTeamList = new ItemsListViewEventModel<PlayerHero>();
		// Passing true fills the new list from the stored team rather than from the list's own
		// contents.
		updateHeroes(teamChanged:true); // set current team
	}

	public void disposeChanges() {
		_newTeamList = null;
		_availableHeroesModel = null;
	}

	public void defendersChangeTeam(List<string> team) {
		commandSender.sendMessage(new SMDefendersSetTeam(team));
	}

	/// <summary>
	/// Weight of the stored team, using the player-state hero objects matched to each team member
	/// by id.
	/// </summary>
	public int getStartWeight() {
		var heroes = new List<PlayerHero>();
		if (defenders.team != null) {
			var heroesList = new List<PlayerHero>(_playerState.state.heroes.by_id.Values);
			for (int i = 0; i < defenders.team.Count; ++i) {
				var hero = heroesList.Find(e => e.id == defenders.team[i].id);
				heroes.Add(hero);																		
			}
		}
		return getTeamWeight(heroes);
	}

	public int getCurrentWeight() {
		return getTeamWeight(_newTeamList.current);
	}

	/// <summary>
	/// Only heroes absent from the stored team are charged. Reordering is neither a change nor a
	/// cost, and removals alone mark a change at zero price. For example, old [a,b] and new [a,c]
	/// charges for c; new [a] is a change with no gold.
	/// </summary>
	public RecompenseHelper getChangePrice(out bool isChanged) {
		isChanged = false;
		RecompenseHelper recompense = new RecompenseHelper();
		List<PlayerHero> oldTeam = defenders.team ?? new List<PlayerHero>();
		List<PlayerHero> newTeam = _newTeamList.current;

		for (int i = 0; i < newTeam.Count; ++i) {
			if (oldTeam.FindIndex(e => e.id == newTeam[i].id) < 0) {
				isChanged = true;
				addChangePrice(newTeam[i], recompense);
			}
		}

		if (!isChanged && oldTeam.Count != newTeam.Count) {
			isChanged = true;
		}

		return recompense;
	}

	/// <summary>
	/// Ids not in the new team are ignored.
	/// </summary>
	public void removeHero(string id) {
		var heroForRemove = _newTeamList.current.Find(playerHero => playerHero.id == id);
		if (heroForRemove == null) {
			return;
		}

		_newTeamList.remove(heroForRemove);
	}

	/// <summary>
	/// With no clicked team slot, the dragged hero is appended to the team. Otherwise the two
	/// heroes trade places between the team and available lists.
	/// </summary>
	public void swapHero(string heroClickedIdent, string draggingHero) {
		var clicked = _newTeamList.getItem(playerHero => playerHero.id == heroClickedIdent);
		var dragging = _availableHeroesModel.getItem(playerHero => playerHero.id == draggingHero);


		if (clicked == null) {
			_newTeamList.add(dragging);
			_availableHeroesModel.refresh(dragging);
		} else {
			if (dragging == null) {
				TheGame.ioc.getClass<ILog>().LogError("DefendersScreenModel", "inAvailable == null, this is not expected!");
				return;
			}
			
			_newTeamList.replace(clicked, dragging);
			_availableHeroesModel.replace(dragging, clicked);
		}
		
	}
	
	
	//--------------------------------------------------------
	[UserStateHandler("heroes")]
	public void heroesChangeHandler(Dictionary<string, object> message) {
		// Hero data changed but the team did not, so the new team list is rebuilt from its own ids
		// and listeners receive false.
		updateHeroes(teamChanged:false);
		if (onDefendersChanged != null) {
			onDefendersChanged(false);
		}
	}

	/// <summary>
	/// The hero list is built only when one of the lists exists. Each team entry is swapped for the
	/// player-state hero with the same id, so both lists hold the same objects.
	/// </summary>
	private void updateHeroes(bool teamChanged) {
		List<PlayerHero> heroesList = null;
		if (_availableHeroesModel != null || _newTeamList != null) {
			heroesList = new List<PlayerHero>(_playerState.state.heroes.by_id.Values);
		}

		if (_availableHeroesModel != null) {
			var unlockedHeroes = new List<PlayerHero>();
			foreach (var hero in heroesList) {
                if (!hero.isLocked()) {
					unlockedHeroes.Add(hero);
				}
			}
			
			_availableHeroesModel.replace(unlockedHeroes);
			_availableHeroesModel.refresh(false);
		}

		if (_newTeamList != null) {
			var heroes = new List<PlayerHero>();
			var teamSrc = teamChanged ? defenders.team : _newTeamList.current;
			if (teamSrc != null) {
				for (int i = 0; i < teamSrc.Count; ++i) {
					var hero = heroesList.Find(e => e.id == teamSrc[i].id);
					heroes.Add(hero);																		
				}
			}
			_newTeamList.replace(heroes);
			_newTeamList.refresh(false);
		}
	}

	private void onDefendersUpdated(string command, Dictionary<string, object> message) {
		var teamChanged = true;
		// A message with no team path means another defenders field changed, so teamChanged is
		// false. The null message from the constructor counts as a team change.
		if (message != null && ObjectUtils.firstByPath<List<object>>(message, "team", true) == null) {
			teamChanged = false;
		}

		if (_playerState.state.defenders != null && _playerState.state.defenders.team != null) {
			foreach (var hero in _playerState.state.defenders.team) {
				hero.goHero = _goHeroFactory.getHero(hero.id, hero);
				hero.status = GOHeroStatus.available;
			}
		}

		if (onDefendersChanged != null) {
			onDefendersChanged(teamChanged);
		}
	}

	private int getTeamWeight(List<PlayerHero> heroes) {
		if (heroes == null) return 0;

		var res = 0;
		heroes.ForEach(e => res += e.goHero.Weight);
		return res;
	}

	private void addChangePrice(PlayerHero playerHero, RecompenseHelper recompense) {
		var heroWeight = playerHero.goHero.Weight;
		// Each new hero costs (c1·weight + c2)^c3 + c4, rounded up to a multiple of 10. For
		// example, coefficients 1, 0, 1, 0 with weight 42 give 42, which rounds to 50 gold.
		var res = Math.Pow(costCoefs.def_cost_c1 * heroWeight + costCoefs.def_cost_c2, costCoefs.def_cost_c3) + costCoefs.def_cost_c4;
		res = Math.Ceiling(res / 10) * 10;
		recompense.gold += (int) res;
	}

	/// <summary>
	/// Sort order for available heroes, passed to GOUtils as rarity, then faction, then id.
	/// </summary>
	private int compareRarityFactionIdent(PlayerHero first, PlayerHero second) {
		return GOUtils.compareRarityFactionIdent(first.goHero.Rarity, second.goHero.Rarity, first.goHero.Faction, second.goHero.Faction, first.id, second.id);
	}
}

}
