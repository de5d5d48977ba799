/*
 * Connects tournaments to the server. It sends enter and claim messages and forwards "tournaments"
 * state changes as onTournamentChange. Last-known places per tournament are kept through
 * TournamentPlacesSaver in a local file. place(id) and place(id, value) read and write that cache
 * in memory, and save prunes it and writes the file.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.GameObjects.Tournament;
using Data.Server;
using Data.Server.Tournament;
using Game;
using Game.Auxiliary;
using Server;

namespace GameGUI.Windows.Tournament
{
	public class TournamentModel : ServerModel, ITournamentModel
	{
		private const string LogTag = "TournamentModel";

		public event Action onTournamentChange;

		private readonly IServer _server;
		private readonly IPlayerState _playerState;
		private readonly TournamentPlacesSaver _placesSaver;

		public TournamentModel (ILog log, IServer server, IPlayerState _playerState) : base (log, server, true)
		{
			_server = server;
			this._playerState = _playerState;
			_placesSaver = new TournamentPlacesSaver (TheGame.ioc.getClass<IGameModel>());

			// Dispose cancels this same subscription.
			stateChangeTrack ("tournaments", onTournamentChanged);
		}
		#region abstract

		public override void Dispose ()
		{
			stateChangeTrackCancel ("tournaments", onTournamentChanged);
			base.Dispose ();
		}
		#endregion

		public void enter(string id)
		{
			_server.sendMessage (new SMTournamentEnter (id));
		}

		public void claim(string id, Action<RecompenseHelper> onDone)
		{
			// onDone gets the reward parsed from the reply. The error handler is empty, so onDone
			// is not called on failure.
			_server.sendMessage (new SMTournamentClaimRewards (id), (command, message) => {
				onDone(global::Server.ServerMessageUtility.rewardFromUser(message));
			}, 
				(error) => {
				}, true);
		}

		public int? place(string id)
		{
			// Returns null when no place is stored for the id.
			int? result = null;
			if (_placesSaver.saved.ContainsKey(id))
			{
				result = _placesSaver.saved[id];
			}
			return result;
		}

		public void place(string id, int place)
		{
			_placesSaver.saved.AddOrReplace(id, place);
		}

		/// <summary>
		/// Drops every stored id missing from active, then writes the file. Changes from place(id,
		/// value) persist only through this call.
		/// </summary>
		public void save(string[] active)
		{
			var removeFromSave = new List<string>();
			foreach (var saved in _placesSaver.saved)
			{
				if (!active.has(id => id == saved.Key))
					removeFromSave.Add(saved.Key);
			}
			foreach (var id in removeFromSave)
				_placesSaver.saved.Remove(id);
			_placesSaver.save();
		}

		private void onTournamentChanged(string command, Dictionary<string, object> message)
		{
			if (onTournamentChange != null)
				onTournamentChange();
		}
	}
}
