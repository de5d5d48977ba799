/*
 * Declares the defenders team editor model: two list models for available heroes and the new team,
 * hero removal and swapping, start versus current weight, and a change price with an isChanged
 * flag.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using GameGUI.ListView;
namespace GameGUI.Screens
{
	public interface IDefendersScreenModel : IServerModel, IDisposable
	{
		Defenders defenders { get; }
		ItemsListViewEventModel<PlayerHero> availableHeroesModel { get; }
		ItemsListViewEventModel<PlayerHero> newTeamList { get; }
		event Action<bool> onDefendersChanged;
		void defendersChangeTeam(List<string> team);
		void prepareChanges();
		int getStartWeight();
		int getCurrentWeight();
		RecompenseHelper getChangePrice(out bool isChanged);
		void removeHero(string id);
		void swapHero(string heroClickedIdent, string draggingHero);
		void disposeChanges();
	}
}
