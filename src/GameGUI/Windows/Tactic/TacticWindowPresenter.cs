/*
 * Opens the tactics window for a team. It groups the team's heroes by faction in the order the
 * factions first appear, builds one tactic panel per faction, sets the prices and the optional
 * lock, then shows the window. Both button events close the window before calling the matching
 * callback given to init. lockMe, unlockMe and shutdown forward to the window that init loaded.
 */
using System;
using System.Collections.Generic;
using Data.Battle;
using Data.GameObjects;
using Game;
using Game.Auxiliary;

namespace GameGUI.Windows
{
	/// <summary>
	/// Shows the tactics the team brings: a faction's tactic has one level for each of its heroes,
	/// as the battle counts it. Battle and auto-battle buttons call back the preparation.
	/// </summary>
	public class TacticWindowPresenter
	{
		private readonly IGUIManager _guiManager;
		private readonly ISimpleLibrary<BattleTactic> _tacticLibrary;
		private TacticWindow _view;

		public TacticWindowPresenter(IGUIManager guiManager, ISimpleLibrary<BattleTactic> tacticLibrary)
		{
			_guiManager = guiManager;
			_tacticLibrary = tacticLibrary;
		}

		public void init(List<PlayerHero> team, bool isAutobattleActive, bool isAutobattleEnabled, RecompenseHelper battlePrice, RecompenseHelper autobattlePrice,
			Action onBattle, Action onAutoBattle, string lockedText, LockReason lockedReason)
		{
			_view = _guiManager.loadWindow<TacticWindow>();
			_view.onBattle += () => { _view.close(true); onBattle(); };
			_view.onAutoBattle += () => { _view.close(true); onAutoBattle(); };

			var factions = new List<GOHeroFaction>();
			var heroes = new Dictionary<GOHeroFaction, List<GOHero>>();
			foreach (var hero in team)
			{
				// Empty slots and heroes without a goHero are skipped, so they add neither a
				// faction nor a panel.
				if (hero == null || hero.goHero == null)
					continue;
				var faction = hero.goHero.Faction;
				if (!heroes.ContainsKey(faction))
				{
					factions.Add(faction);
					heroes[faction] = new List<GOHero>();
				}
				heroes[faction].Add(hero.goHero);
			}
			foreach (var faction in factions)
			{
				var factionHeroes = heroes[faction];
				var tacticName = factionHeroes[0].TacticName;
				// The tactic comes from the faction's first hero, and the count includes only
				// heroes with that same tactic name. A faction whose heroes have tactics A, A and
				// B gets tactic A with 2.
				var tactic = new BattleTacticExtension(tacticName, _tacticLibrary.itemById(tacticName), factionHeroes.FindAll(h => h.TacticName == tacticName).Count);
				_view.addFaction(faction, factionHeroes.ToArray(), tactic);
			}

			_view.setPrices(battlePrice, autobattlePrice, isAutobattleActive, isAutobattleEnabled);
			if (lockedText != null)
				_view.lockMe(lockedText, lockedReason);
			_view.show();
		}

		public void lockMe(string lockedText, LockReason reason)
		{
			_view.lockMe(lockedText, reason);
		}

		public void unlockMe()
		{
			_view.unlockMe();
		}

		public void shutdown()
		{
			if (_view != null)
				_view.close(true);
		}
	}
}
