/*
 * Exposes the current player's state by reading through to the game model and the server's user id
 * on every access, so nothing here is copied or cached. It also keeps an init flag and reports
 * each change of it through onInit.
 */
using System;
using System.Collections.Generic;

using Common;

using Core;

using Data;
using Data.GameObjects;
using Server;

namespace Game
{
	public class PlayerState : IPlayerState
	{
		private readonly IGameModel _gameModel;
		private readonly IServer _server;

		public PlayerState(IGameModel gameModel, IServer server)
		{
			_gameModel = gameModel;
			_server = server;
		}

		public bool inited { get; private set; }
		/// <summary>
		/// Parses the server's user id on every read, and long.Parse throws if the id is not
		/// numeric.
		/// </summary>
		public long playerId { get { return long.Parse(_server.userId); } }
		public string id { get { return _server.userId; } }
		public GOPlayer state { get { return _gameModel.player; } }
		public Dictionary<string, object> stateRaw { get { return _gameModel.playerRaw; } }
		public ProfileBase profile { get { return _gameModel.player.game_profile[_server.userId]; } }

		public List<string> playerTeam
		{
			get
			{
				var player = state;
				if (player.heroes == null || player.heroes.team == null)
				{
					return new List<string>();
				}
				// Returns a copy, so callers can change the list without touching the model. A
				// missing heroes or team gives an empty list.
				return new List<string>(player.heroes.team);
			}
		}
		public event Action<bool> onInit;
		public void setInit(bool value)
		{
			inited = value;
			if (onInit != null)
			{
				onInit(value);
			}
		}
	}
}
