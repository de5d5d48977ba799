using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Data.Server.Battle;
using Data.Settings;
using Game;
using Server;

namespace GameGUI.TauntMessage
{
	public class TauntMessageModelReg : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<ITauntMessageModel, TauntMessageModel>();
		}
	}

	/// <summary>
	/// Taunt messages from the player state: a PvP building shows the message its owner set, the player sets the
	/// messages that custom_messages makes available (id to the category it is for). The settings' delay, betwixt
	/// and replay give, by source (its number), the seconds before a source's first message, between its messages
	/// and before asking again when it has none: one value, or the bounds of a random one.
	/// </summary>
	public class TauntMessageModel : ServerModel, ITauntMessageModel
	{
		private const string LocPathBase = "custom_messages/";

		private readonly IPlayerState _playerState;
		private readonly IGameSettingsServer _gameSettingsServer;
		private readonly IUsersLibrary _usersLibrary;
		private readonly HashSet<string> _shownSources = new HashSet<string>();

		public TauntMessageModel(ILog log, IServer server, IPlayerState playerState, IGameSettingsServer gameSettingsServer, IUsersLibrary usersLibrary)
			: base(log, server)
		{
			_playerState = playerState;
			_gameSettingsServer = gameSettingsServer;
			_usersLibrary = usersLibrary;
		}

		public event Action<MessageSource> onMessagesUpdated;

		private CustomMessageSettings settings { get { return _gameSettingsServer.settings.custom_messages ?? new CustomMessageSettings(); } }

		public int showTime { get { return settings.show_time; } }

		public string currentDefendersMessage { get { return _playerState.state.defenders == null ? null : _playerState.state.defenders.message; } }

		public List<TauntMessageTemplate> getSettableMessages(Category category)
		{
			var result = new List<TauntMessageTemplate>();
			if (_playerState.state.custom_messages == null)
				return result;
			foreach (var pair in _playerState.state.custom_messages.available)
			{
				if (Convert.ToString(pair.Value) == category.ToString())
					result.Add(new TauntMessageTemplate { id = pair.Key, category = category, text = LocPathBase + pair.Key });
			}
			return result;
		}

		public int typeTimeout(MessageSource type)
		{
			return seconds(settings.replay, type);
		}

		public TauntMessageData nextMessage(MessageSource type, string sourceId, out int showDelay)
		{
			showDelay = 0;
			PvPBuildingState building;
			var buildings = _playerState.state.pvp_buildings.by_id;
			if (type != MessageSource.Building || buildings == null || !buildings.TryGetValue(sourceId ?? string.Empty, out building)
				|| building.building_data == null || string.IsNullOrEmpty(building.building_data.message))
				return null;

			// The owner's name comes with users_info; until it has come the source has nothing to show.
			var ownerId = building.building_data.owner.id.ToString();
			GOUserInfo owner;
			if (!_playerState.state.users_info.TryGetValue(ownerId, out owner))
			{
				_usersLibrary.getUser(ownerId, user => raiseUpdated(type));
				return null;
			}

			showDelay = seconds(_shownSources.Add(type + "/" + sourceId) ? settings.delay : settings.betwixt, type);
			return new TauntMessageData { messageId = building.building_data.message, text = LocPathBase + building.building_data.message, userName = owner.name };
		}

		public void setBuildingMessage(string type, string messageId)
		{
			sendMessage(new SMPVPBuildingSendMessage(type, messageId));
		}

		public void setDefendersMessage(string messageId)
		{
			sendMessage(new SMDefendersSetMessage(messageId));
		}

		[UserStateHandler("pvp_buildings.by_id")]
		public void onBuildingsChanged(Dictionary<string, object> buildings)
		{
			raiseUpdated(MessageSource.Building);
		}

		private void raiseUpdated(MessageSource type)
		{
			if (onMessagesUpdated != null)
				onMessagesUpdated(type);
		}

		private static int seconds(Dictionary<string, List<int>> bySource, MessageSource type)
		{
			List<int> range;
			if (bySource == null || !bySource.TryGetValue(((int)type).ToString(), out range) || range.Count == 0)
				return 0;
			return UnityEngine.Random.Range(range[0], range[range.Count - 1] + 1);
		}
	}
}
