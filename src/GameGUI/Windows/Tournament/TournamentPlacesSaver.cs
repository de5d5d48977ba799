/*
 * Caches a map from tournament id to place. It is loaded from a local file on first access and
 * written back by save.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.GameObjects.Tournament;
using Game;
using Game.Auxiliary;
using UnityEngine;

namespace GameGUI.Windows.Tournament
{
	public class TournamentPlacesSaver
	{
		private const string PlacesFileName = "tournaments_places.json";
		private readonly IGameModel _gameModel;
		private Dictionary<string, int> _save;

		public TournamentPlacesSaver(IGameModel gameModel)
		{
			_gameModel = gameModel;
		}

		public Dictionary<string, int> saved
		{
			get 
			{ 
				// Loads only once; a missing file yields an empty dictionary.
				_save = _save ?? loadFile();
				return _save;
			}
		}

		public void save()
		{
			_gameModel.localSave(new UserPlacesSave{value = saved}, PlacesFileName);
		}

		private Dictionary<string, int> loadFile()
		{
			var save = _gameModel.localLoad<UserPlacesSave>(PlacesFileName);
			return save == null ? 
				new Dictionary<string, int>() :
				save.value;
		}

		/// <summary>
		/// This is the file format, with the dictionary stored under value.
		/// </summary>
		[Serializable]
		private class UserPlacesSave
		{
			public Dictionary<string, int> value;
		}
	}
}
