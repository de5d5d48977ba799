// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// Answers each command with an event of its own name, {name, users:{uid:{state diff}}}. It applies
// no game rules: game_start gives data/server/player.json, a read answers from data/server, and a
// plain write (storage_set, set_team, flag_set) is kept in memory; any other command gets an
// empty diff.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class GameCommands : ICommands
	{
		private readonly DataStore _data;

		public GameCommands(DataStore data)
		{
			_data = data;
		}

		public void onSignedIn(Session session) {}

		public static JsonObject userEvent(string name, JsonObject diff)
		{
			return new JsonObject { ["name"] = name, ["users"] = new JsonObject { [DataStore.UserId] = diff } };
		}

		public JsonArray handle(Session session, string name, JsonObject message)
		{
			lock (_data.sync)
				return new JsonArray(userEvent(name, diff(name, message, message["args"] as JsonObject)));
		}

		private JsonObject diff(string name, JsonObject message, JsonObject args)
		{
			var player = _data.player;
			switch (name)
			{
				case "game_start":
					return (JsonObject)player.DeepClone();
				case "storage_set":
					return keep(player, "storage", (string)message["key"], message["value"]);
				case "flag_set":
					return keep(player, "flags", (string)message["key"], message["value"]);
				case "set_team":
					var heroes = (JsonObject)player["heroes"];
					heroes["team"] = message["team"].DeepClone();
					return new JsonObject { ["heroes"] = new JsonObject { ["team"] = message["team"].DeepClone() } };
				case "clan_search":
					var clanIds = _data.clans.Where(x => matches(x.Value, (string)args?["name"])).Select(x => x.Key).ToArray();
					return new JsonObject {
						["clan"] = new JsonObject { ["search"] = new JsonArray(clanIds.Select(x => (JsonNode)x).ToArray()) },
						["clans_info"] = pick(_data.clans, clanIds)
					};
				case "clan_get_profile":
					return new JsonObject { ["clans_info"] = pick(_data.clans, new[] { (string)args["clan_id"] }) };
				case "load_clan_info":
					return new JsonObject { ["clans_info"] = pick(_data.clans, ids(args)) };
				case "load_user_info":
					return new JsonObject { ["users_info"] = pick((JsonObject)_data.players["users_info"], ids(args)) };
				case "user_search":
					var info = (JsonObject)_data.players["users_info"];
					var userIds = info.Where(x => x.Key != DataStore.UserId && matches(x.Value, (string)args?["name"])).Select(x => x.Key).ToArray();
					return new JsonObject {
						["users"] = new JsonObject { ["search"] = new JsonArray(userIds.Select(x => (JsonNode)x).ToArray()) },
						["users_info"] = pick(info, userIds)
					};
				case "get_game_profile":
					return new JsonObject { ["game_profile"] = pick((JsonObject)_data.players["game_profile"], new[] { message["user_id"].ToString() }) };
				default:
					return new JsonObject();
			}
		}

		/// <summary>Stores value under player[section][key] and gives the same as the diff.</summary>
		private static JsonObject keep(JsonObject player, string section, string key, JsonNode value)
		{
			if (player[section] == null)
				player[section] = new JsonObject();
			player[section][key] = value?.DeepClone();
			return new JsonObject { [section] = new JsonObject { [key] = value?.DeepClone() } };
		}

		private static bool matches(JsonNode item, string name)
		{
			return string.IsNullOrEmpty(name) || ((string)item["name"] ?? string.Empty).Contains(name, StringComparison.OrdinalIgnoreCase);
		}

		private static string[] ids(JsonObject args)
		{
			return ((JsonArray)args["ids"]).Select(x => x.ToString()).ToArray();
		}

		private static JsonObject pick(JsonObject source, string[] keys)
		{
			var result = new JsonObject();
			foreach (var key in keys)
				if (source.ContainsKey(key))
					result[key] = source[key].DeepClone();
			return result;
		}
	}

	/// <summary>
	/// The chat server: pushes the rooms of data/server/chat_rooms.json as "meta" on sign-in, keeps
	/// sent messages in memory and pushes them as "new_message"; get_history gives them as "history".
	/// </summary>
	public class ChatCommands : ICommands
	{
		private readonly DataStore _data;
		private int _lastIdent;

		public ChatCommands(DataStore data)
		{
			_data = data;
		}

		public void onSignedIn(Session session)
		{
			JsonNode rooms;
			lock (_data.sync)
				rooms = _data.chatRooms.DeepClone();
			session.send(new JsonObject {
				["cmd_id"] = 0,
				["srv_time"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				["events"] = new JsonArray(new JsonObject { ["name"] = "meta", ["meta"] = new JsonObject { ["rooms"] = rooms } })
			});
		}

		public JsonArray handle(Session session, string name, JsonObject message)
		{
			var events = new JsonArray(GameCommands.userEvent(name, new JsonObject()));
			var roomId = (string)message["room_id"];
			lock (_data.sync)
			{
				var room = roomId == null ? null : _data.chatRooms[roomId] as JsonObject;
				if (room == null)
					return events;
				if (room["message"] == null)
					room["message"] = new JsonArray();
				var messages = (JsonArray)room["message"];
				if (name == "send_message")
				{
					var sent = new JsonObject {
						["chunk"] = 1, ["chunk_ident"] = ++_lastIdent, ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
						["user_id"] = long.Parse(DataStore.UserId), ["message"] = (string)message["message"],
						["type"] = "text", ["status"] = "sent", ["room_id"] = roomId
					};
					messages.Add(sent);
					events.Add(roomEvent("new_message", roomId, new JsonObject { ["message"] = new JsonArray(sent.DeepClone()) }));
				}
				else if (name == "get_history")
				{
					events.Add(roomEvent("history", roomId, new JsonObject {
						["history"] = new JsonArray(messages.DeepClone()), ["last_history_chunk"] = 1
					}));
				}
			}
			return events;
		}

		private static JsonObject roomEvent(string name, string roomId, JsonObject room)
		{
			return new JsonObject { ["name"] = name, ["rooms"] = new JsonObject { [roomId] = room } };
		}
	}
}
