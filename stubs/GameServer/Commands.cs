// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// Answers each command with an event of its own name, {name, users:{uid:{state diff}}}. It applies
// no game rules: game_start gives data/server/player.json, a read answers from data/server and the
// dictionaries, a write (storage_set, set_team, flag_set, a clan's members, requests, invites, stash, a hero's
// upgrade, ...) is kept in memory, the price that its data names taken from the wealth (answered in "wealth"), and
// so is what pushed events change; any other command gets an empty diff. A reward that the data names (an episode's
// action rewards, a direct message's, a quest's, a hero task's, a PvP building's pending rewards, a clan store
// item, a claimed clan event's, a won clan boss battle's stage reward, a bought or opened booster, a tournament's, a
// subscription's) is given as its own values in the command's event, then the player's new totals in a "sync" event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class GameCommands : ICommands
	{
		private const string SyncEvent = "sync";
		/// <summary>A hero task's status while it runs (open 0, run 1, complete 2).</summary>
		private const int HeroTaskRunning = 1;
		/// <summary>A tech tree buff's status once unlocked (locked 0, unlocked 1).</summary>
		private const int BuffUnlocked = 1;
		/// <summary>A clan event's status once its rewards are claimed.</summary>
		private const string ClanEventClaimed = "cooldown";
		/// <summary>The heroes' rarities in the order of heroes.json's price lists.</summary>
		private static readonly string[] Rarities = { "common", "uncommon", "rare", "legendary", "epic" };

		private readonly DataStore _data;
		private readonly Dictionary<string, JsonObject> _battles = new Dictionary<string, JsonObject>();
		private readonly Random _random = new Random();
		/// <summary>Sends chat events to the chat server's player, which keeps them (a clan's hero request in its room).</summary>
		public Action<JsonArray> toChat;

		public GameCommands(DataStore data)
		{
			_data = data;
		}

		public void onSignedIn(Session session) {}

		/// <summary>
		/// Keeps the player's part of pushed events (a quest's node, a clan's finished event) in the state the stand-in
		/// answers from; the members of the player's clan, and the player's leave of a clan, reach the clans that search,
		/// ladder and profiles read.
		/// </summary>
		public void pushed(JsonArray events)
		{
			lock (_data.sync)
				foreach (var e in events)
					foreach (var user in (e["users"] as JsonObject) ?? new JsonObject())
					{
						var left = (string)_data.player["clan"]?["id"] ?? string.Empty;
						keepDiff(_data.player, (JsonObject)user.Value);
						var clanId = (string)_data.player["clan"]?["id"] ?? string.Empty;
						if (clanId != left && _data.clans[left]?["members"]?.DeepClone() is JsonObject staying && staying.Remove(user.Key))
							keepMembers(left, staying);
						if (clanId != string.Empty)
							keepMembers(clanId, (JsonObject)_data.player["clan"]["members"]);
					}
		}

		/// <summary>
		/// Merges the diff into the state as the client merges it: objects merge, a "-name" removes the keys it lists from
		/// name (or name itself), a "+name" merges into name, other values replace.
		/// </summary>
		private static void keepDiff(JsonObject state, JsonObject diff)
		{
			foreach (var part in diff)
			{
				var name = part.Key.TrimStart('-', '+');
				if (part.Key.StartsWith("-") && state[name] is JsonObject section)
				{
					var keys = part.Value is JsonArray list ? list.Select(x => x.ToString()) : part.Value is JsonObject listed ? listed.Select(x => x.Key) : new[] { part.Value.ToString() };
					foreach (var key in keys.ToArray())
						section.Remove(key);
				}
				else if (part.Key.StartsWith("-"))
					state.Remove(name);
				else if (state[name] is JsonObject target && part.Value is JsonObject more)
					keepDiff(target, more);
				else
					state[name] = part.Value?.DeepClone();
			}
		}

		public static JsonObject userEvent(Session session, string name, JsonObject diff)
		{
			return new JsonObject { ["name"] = name, ["users"] = new JsonObject { [session.userId] = diff } };
		}

		public JsonArray handle(Session session, string name, JsonObject message)
		{
			var events = new JsonArray();
			lock (_data.sync)
			{
				var main = userEvent(session, name, diff(session, name, message, message["args"] as JsonObject, events));
				events.Insert(0, main);
				// The client asks for no division: the server sends the clan's league with the game's start.
				if (name == "game_start")
				{
					var division = new JsonObject { ["name"] = "clan_division_info" };
					foreach (var part in _data.league)
						division[part.Key] = part.Value.DeepClone();
					events.Add(division);
				}
			}
			return events;
		}

		private JsonObject diff(Session session, string name, JsonObject message, JsonObject args, JsonArray events)
		{
			var player = _data.player;
			switch (name)
			{
				case "game_start":
					return withUsers((JsonObject)player.DeepClone(), player["clan"]?["members"]);
				case "storage_set":
					return keep(player, "storage", (string)message["key"], message["value"]);
				case "flag_set":
					return keep(player, "flags", (string)message["key"], message["value"]);
				case "set_team":
					var heroes = (JsonObject)player["heroes"];
					heroes["team"] = message["team"].DeepClone();
					return new JsonObject { ["heroes"] = new JsonObject { ["team"] = message["team"].DeepClone() } };
				case "clan_search":
					var clanIds = _data.clans.Where(x => clanMeets(x.Value, args, session.userId)).Select(x => x.Key).ToArray();
					return new JsonObject {
						["clan"] = new JsonObject { ["search"] = new JsonArray(clanIds.Select(x => (JsonNode)x).ToArray()) },
						["clans_info"] = pick(_data.clans, clanIds)
					};
				case "clan_get_profile":
					var profileId = (string)(args?["clan_id"] ?? message["clan_id"]);
					var clanProfile = pick(_data.clans, new[] { profileId });
					return withUsers(new JsonObject { ["clan_profile"] = clanProfile }, clanProfile[profileId]?["members"]);
				case "clan_get_candidates":
					var candidates = ((JsonArray)_data.players["candidates"]).Select(x => x.ToString()).ToArray();
					return new JsonObject {
						["clan"] = new JsonObject { ["candidates"] = _data.players["candidates"].DeepClone() },
						["clan_canditates"] = pick((JsonObject)_data.players["users_info"], candidates),
						["users_info"] = pick((JsonObject)_data.players["users_info"], candidates)
					};
				case "load_clan_info":
					return new JsonObject { ["clans_info"] = pick(_data.clans, ids(args)) };
				case "load_user_info":
					return new JsonObject { ["users_info"] = pick((JsonObject)_data.players["users_info"], ids(args)) };
				case "user_search":
					var info = (JsonObject)_data.players["users_info"];
					var userIds = info.Where(x => x.Key != session.userId && userMeets(x.Value, args)).Select(x => x.Key).ToArray();
					return new JsonObject {
						["users"] = new JsonObject { ["search"] = new JsonArray(userIds.Select(x => (JsonNode)x).ToArray()) },
						["users_info"] = pick(info, userIds)
					};
				case "get_game_profile":
					// players.json's profile; the player's own with what its writes kept in the player's game_profile.
					var profileUser = message["user_id"].ToString();
					var gameProfile = pick((JsonObject)_data.players["game_profile"], new[] { profileUser });
					if (profileUser == session.userId && gameProfile[profileUser] is JsonObject own)
						keepDiff(own, (JsonObject)player["game_profile"][profileUser]);
					return new JsonObject { ["game_profile"] = gameProfile };
				case "check":
					// The tech tree's check comes when its buff in work is due.
					if ((string)args["type"] == "tech_tree")
						return finishBuffWork(false);
					return check((string)args["type"], args["ids"] as JsonArray);
				case "battle_preview":
					return battlePreview((string)message["type"], (JsonObject)message["params"]);
				case "battle_start":
					// The battle's price is taken (battlePrice). A PvP building's battle starts when the server confirms it
					// afterwards, with a pushed battle_started.
					var startedBattle = _battles[(string)message["battle_id"]];
					pay(battlePrice(startedBattle, (int?)message["params"]?["is_autobattle"] == 1));
					if ((string)startedBattle["type"] == "pvp_building")
					{
						var started = new JsonArray { userEvent(session, "battle_started", battle((string)message["battle_id"], "probability_attack")) };
						System.Threading.Tasks.Task.Delay(500).ContinueWith(_ => session.push(started));
					}
					return merge(battle((string)message["battle_id"], "probability_attack"), section("wealth"));
				case "battle_finish":
					var battleData = _battles[(string)message["battle_id"]];
					if (battleData["event_id"] != null)
						return clanBossEnd(session, (string)battleData["event_id"], (int)message["result"] == 1, (int)message["params"][7][1], events);
					if (battleData["war_id"] != null)
						return clanWarEnd(session.userId, (string)battleData["war_id"], (string)battleData["enemy_id"], (int)message["result"] == 1);
					var finished = battleRewards(session, battleData, (int)message["result"] == 1, events);
					// A PvP building's battle ends with the building's state, which its end window waits for.
					var target = (string)battleData["ident"];
					if ((string)battleData["type"] == "pvp_building" && _data.player["pvp_buildings"]?["by_id"]?[target] != null)
						finished["pvp_buildings"] = new JsonObject { ["by_id"] = new JsonObject { [target] = _data.player["pvp_buildings"]["by_id"][target].DeepClone() } };
					// A tournament's battle ends with the tournament's state, the battle in the player's count and log, which
					// its end waits for.
					var entrant = (string)battleData["type"] == "tour" ? _data.player["tournaments"]?["available"]?[target]?["users"]?[session.userId] as JsonObject : null;
					if (entrant != null)
					{
						entrant["count"] = (int)entrant["count"] + 1;
						entrant["battle_log"].AsArray().Add(new JsonArray(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), (string)battleData["enemy_id"], "attack", (int)message["result"]));
						finished["tournaments"] = new JsonObject { ["available"] = new JsonObject { [target] = _data.player["tournaments"]["available"][target].DeepClone() } };
					}
					return finished;
				case "mission_start":
					return missionStart((string)message["mission"], (string)message["episode"]);
				case "mission_action":
					return missionAction(session, (string)message["mission"], (string)message["episode"], (string)message["action"], events);
				case "pvp_building_preview":
					return section("pvp_buildings", "by_id", (string)message["type"]);
				case "pvp_building_claim_rewards":
					var building = (JsonObject)player["pvp_buildings"]["by_id"][(string)message["type"]];
					var pending = building["pending_rewards"]?.DeepClone() as JsonArray;
					building["pending_rewards"] = new JsonArray();
					return merge(reward(session, pending, events), section("pvp_buildings", "by_id", (string)message["type"]));
				case "pvp_building_fortify":
					// The player's building takes its fortify level's price (fortify_cost, a price a level) and the next level.
					var fortified = player["pvp_buildings"]["by_id"][(string)message["type"]]["building_data"];
					pay((JsonArray)fortified["fortify_cost"][(int)fortified["fortify_level"]]);
					fortified["fortify_level"] = (int)fortified["fortify_level"] + 1;
					return merge(section("pvp_buildings", "by_id", (string)message["type"]), section("wealth"));
				case "pvp_building_change_troops":
					// The player's building is held by the player's team (heroes.team) as the player holds its heroes; the
					// request names the building only.
					player["pvp_buildings"]["by_id"][(string)message["type"]]["building_data"]["troops"] = heroesHeld((JsonArray)player["heroes"]["team"]);
					return section("pvp_buildings", "by_id", (string)message["type"]);
				case "pvp_building_send_message":
					// The player's building shows the message the request names (an id of custom_messages) from now on.
					player["pvp_buildings"]["by_id"][(string)message["type"]]["building_data"]["message"] = (string)message["message_id"];
					return section("pvp_buildings", "by_id", (string)message["type"], "building_data");
				case "view_direct_message":
					var letter = (JsonObject)player["direct_messages"][(string)message["message_id"]];
					letter["status"] = "read";
					return merge(reward(session, letter["rewards"]?.DeepClone() as JsonArray, events), section("direct_messages", (string)message["message_id"]));
				case "clan_event_claim_rewards":
					// The finished event the request names (its ident, or its type as the clan quest's window names it) gives
					// its shared rewards and turns to cooldown; the client's event windows refresh from it.
					var named = (string)args["event_ident"];
					var claimed = ((JsonObject)player["clan"]["events_finished"]).FirstOrDefault(x => x.Key == named || (string)_data.dict("clan_events/" + x.Key + ".json")["type"] == named);
					if (claimed.Value == null)
						return section("clan", "events_finished");
					claimed.Value["status"] = ClanEventClaimed;
					return merge(reward(session, claimed.Value["rewards"]?["shared"]?.DeepClone() as JsonArray, events), section("clan", "events_finished", claimed.Key));
				case "clan_store_buy":
					// The product's items are given and its price taken; a sync event gives the wealth the price leaves.
					var product = player["clan"]["store"]["products"][(int)args["product_idx"]];
					pay((JsonArray)product["price"]);
					events.Add(userEvent(session, SyncEvent, section("wealth")));
					return reward(session, product["item"].DeepClone() as JsonArray, events);
				case "daily_reward_buy":
					var daily = (JsonObject)_data.dict("daily_rewards.json")["objects"][(string)message["value"]];
					pay((JsonArray)daily["price"]);
					keep(player["daily_rewards"].AsObject(), (string)message["value"], "active", true);
					keep(player["daily_rewards"].AsObject(), (string)message["value"], "started_at", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
					keep(player["daily_rewards"].AsObject(), (string)message["value"], "duration", daily["duration"]);
					return merge(section("daily_rewards", (string)message["value"]), section("wealth"));
				case "tournament_enter":
					return section("tournaments", "available", (string)message["id"]);
				case "hero_upgrade":
					var hero = (JsonObject)player["heroes"]["by_id"][(string)message["id"]];
					var levels = (JsonArray)_data.dict("heroes/" + message["id"] + ".json")["levels"];
					// The price of the level it takes (heroes/ID.json's levels) is taken.
					pay((JsonArray)levels[(int)hero["l"] + 1]["price"]);
					hero["l"] = Math.Min((int)hero["l"] + 1, levels.Count);
					return merge(section("heroes", "by_id", (string)message["id"]), section("wealth"));
				case "hero_add_gear":
					// The slot's item is equipped and one taken from the gear inventory ("item:tier").
					var slot = (JsonObject)player["heroes"]["by_id"][(string)message["id"]]["gear"][(int)message["slot"]];
					slot["equipped"] = 1;
					var stock = (JsonObject)player["inventory"]["by_type"]["gear"];
					var stockId = slot["item_id"] + ":" + slot["tier"];
					stock[stockId] = (int)stock[stockId] - 1;
					return merge(section("heroes", "by_id", (string)message["id"]), section("inventory", "by_type", "gear"));
				case "gear_craft":
					craftGear((string)message["id"], (string)message["tier"]);
					return merge(section("inventory", "by_type", "gear"), section("wealth"));
				case "tech_tree_unlock_buff":
					// The buff takes its next level, unlocked, for the price of the level it had (tech_tree.json's levels:
					// [duration, price]).
					var buff = (JsonObject)player["tech_tree"]["buffs"][(string)args["buff"]];
					var buffLevels = _data.dict("tech_tree.json")["objects"][(string)player["tech_tree"]["ident"]]["buffs"][(string)args["buff"]]["levels"];
					pay((JsonArray)buffLevels[(int)buff["current_lvl"]][1]);
					buff["current_lvl"] = (int)buff["current_lvl"] + 1;
					buff["status"] = BuffUnlocked;
					return merge(section("tech_tree", "buffs", (string)args["buff"]), section("wealth"));
				case "hero_fuse":
					// The next gear level, for its price in heroes.json's gear prices, with the slots of heroes_gear.json's next
					// tier to fill (a tier that names none keeps the hero's own).
					var fused = (JsonObject)player["heroes"]["by_id"][(string)message["id"]];
					pay(rarityPrice(_data.dict("heroes.json")["gear"]["price"]["data"][((int)fused["gear_level"] + 1).ToString()], (string)message["id"]));
					fused["gear_level"] = (int)fused["gear_level"] + 1;
					var nextSlots = _data.dict("heroes_gear.json")["heroes"][(string)message["id"]]?["tier"]?[((int)fused["gear_level"] + 1).ToString()]?["slots"];
					if (nextSlots != null)
						fused["gear"] = nextSlots.DeepClone();
					return merge(section("heroes", "by_id", (string)message["id"]), section("wealth"));
				case "defenders_set_team":
					// The asked heroes, as the player holds them, are the new defenders.
					player["defenders"]["team"] = heroesHeld((JsonArray)message["team"]);
					return section("defenders");
				case "hero_task_run":
					// The task runs with the asked team until its duration has passed.
					var task = (JsonObject)player["hero_tasks"]["active"][(string)message["task_id"]];
					task["status"] = HeroTaskRunning;
					task["run_team"] = message["team"].DeepClone();
					task["ending_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)task["duration"];
					return section("hero_tasks", "active", (string)message["task_id"]);
				case "hero_task_claim_rewards":
					// The task's base rewards are given, and the claimed task leaves the player's tasks.
					var claimedTask = ((JsonObject)player["hero_tasks"]["active"])[(string)message["task_id"]];
					((JsonObject)player["hero_tasks"]["active"]).Remove((string)message["task_id"]);
					var taskReward = reward(session, claimedTask?["base_rewards"]?.DeepClone() as JsonArray, events);
					return merge(taskReward, new JsonObject { ["hero_tasks"] = new JsonObject { ["-active"] = new JsonArray((string)message["task_id"]) } });
				case "hero_enhance":
					// The next enhancement, for its price in the asked currency (heroes.json's enhance levels).
					var enhanced = (JsonObject)player["heroes"]["by_id"][(string)message["id"]];
					var enhancePrices = _data.dict("heroes.json")["enhance"]["level_" + ((int)enhanced["enhancement"] + 1)]["price"]["data"];
					pay(rarityPrice(enhancePrices[(string)message["currency"]], (string)message["id"]));
					enhanced["enhancement"] = (int)enhanced["enhancement"] + 1;
					return merge(section("heroes", "by_id", (string)message["id"]), section("wealth"));
				case "hero_skip_time_free":
					// The hero as it recovers (checks.json), and the free skip is spent: the global flag not_free_skip_stamina.
					return merge(check("heroes", new JsonArray((string)message["id"])), keep(player, "flags", "not_free_skip_stamina", 1));
				case "hero_skip_time":
					// The hero as it recovers (checks.json), for the premium that skipPrice gives the hero's wait.
					pay(new JsonArray(new JsonArray("premium", skipPrice((string)message["id"]))));
					return merge(check("heroes", new JsonArray((string)message["id"])), section("wealth"));
				case "user_change_name":
					// The name in the profile and in the player's users_info here and in players.json, which name the clan's members.
					player["nickname"] = (string)message["value"];
					_data.players["users_info"][session.userId]["name"] = (string)message["value"];
					player["users_info"][session.userId]["name"] = (string)message["value"];
					return merge(merge(profile(session, "name", message["value"]), new JsonObject { ["nickname"] = (string)message["value"] }), section("users_info", session.userId));
				case "user_change_avatar":
					return profile(session, "avatar", message["avatar"]);
				case "user_change_profile":
					profile(session, "locked", (string)args["locked"] == "lock");
					return profile(session, "search_locked", (string)args["search_locked"] == "lock");
				case "clan_create":
					return clanCreate(session, args);
				case "booster_buy":
					// The booster joins the inventory for its price in boosters.json.
					pay((JsonArray)_data.dict("boosters.json")["objects"][(string)message["id"]]["price"]);
					return merge(reward(session, new JsonArray(new JsonArray("inventory", (string)message["id"], 1)), events), section("wealth"));
				case "booster_open":
					return reward(session, boosterContents((string)message["id"]), events);
				case "clan_donate_hero":
					// The donated count joins the request's count and the donor's share, as the chat reads the request, and
					// leaves the donor's cards of the hero (its exp).
					var request = (JsonObject)player["clan"]["requests"][(string)args["request_id"]]["data"];
					request["count"] = (int)request["count"] + (int)args["count"];
					keep(request, "info", session.userId, ((int?)request["info"]?[session.userId] ?? 0) + (int)args["count"]);
					var donated = player["heroes"]["by_id"][(string)request["hero"]];
					donated["exp"] = (int)donated["exp"] - (int)args["count"];
					return merge(section("clan", "requests", (string)args["request_id"]), section("heroes", "by_id", (string)request["hero"]));
				case "clan_edit_settings":
					// The fields change in the player's clan and in the clan that search, ladder and profiles read.
					foreach (var field in args)
					{
						player["clan"]["info"][field.Key] = field.Value?.DeepClone();
						_data.clans[(string)player["clan"]["id"]][field.Key] = field.Value?.DeepClone();
					}
					return section("clan", "info");
				case "clan_promote":
				case "clan_reduce":
					return clanRankStep((string)args["target_id"], name == "clan_promote" ? -1 : 1);
				case "clan_change_leader":
					return clanLeaderChange((string)args["target_id"]);
				case "clan_kick":
					return clanKick((string)args["target_id"]);
				case "clan_leave":
					return clanLeave(session.userId);
				case "clan_destroy":
					// The clan leaves the clans that search, ladder and profiles read, its members no longer in it, and the
					// player leaves it.
					keepMembers((string)player["clan"]["id"], new JsonObject());
					_data.clans.Remove((string)player["clan"]["id"]);
					return clanLeave(session.userId);
				case "clan_apply_request":
				case "clan_reject_request":
					return clanRequestClose((string)args["request_id"], name == "clan_apply_request");
				case "clan_invite":
					// The candidate invited: a sent invite in the clan's invites log, which the requests tab lists as requested.
					player["clan"]["invites_log"].AsArray().Add(new JsonObject { ["user_id"] = (string)args["target_id"], ["status"] = InviteSent, ["init_at"] = DateTime.UtcNow.ToString(ClanTimeFormat) });
					return section("clan", "invites_log");
				case "clan_join":
				case "clan_invite_apply":
					return clanJoin(session, (string)args["clan_id"]);
				case "clan_invite_reject":
					// The clan's invite goes ("-invites").
					player["clan"]["invites"]?.AsObject().Remove((string)args["clan_id"]);
					return new JsonObject { ["clan"] = new JsonObject { ["-invites"] = new JsonObject { [(string)args["clan_id"]] = new JsonObject() } } };
				case "clan_stash_claim_salary":
					// The stash's salary joins the wealth (a sync event gives the totals) and the salary empties.
					var salary = player["clan"]["stash"]["salary"].DeepClone() as JsonArray;
					player["clan"]["stash"]["salary"] = new JsonArray();
					return merge(reward(session, salary, events), section("clan", "stash"));
				case "clan_stash_edit_settings":
					// Each rank's share of the salary, as the request names them.
					foreach (var share in args)
						player["clan"]["stash"]["settings"]["salary"][share.Key] = share.Value?.DeepClone();
					return section("clan", "stash");
				case "clan_init_war":
					events.Add(clanWar((string)player["clan"]["id"], args["clan_id"].ToString(), (int)args["time"]));
					return new JsonObject();
				case "clan_event_activate":
					return clanEventStart((string)args["event_ident"]);
				case "clan_init_hero_request":
					return clanHeroRequest(session, (string)args["hero_id"]);
				case "quest_claim_rewards":
					// The quest's rewards are given, and the claimed quest leaves the current ones for the completed.
					var questId = (string)message["id"];
					var quest = _data.dict("quests.json")["objects"][questId];
					player["quests"]["current"].AsObject().Remove(questId);
					var claimedQuest = keep(player["quests"].AsObject(), "completed", questId, "1");
					claimedQuest["-current"] = new JsonObject { [questId] = new JsonObject() };
					return merge(reward(session, quest?["rewards"]?.DeepClone() as JsonArray, events), new JsonObject { ["quests"] = claimedQuest });
				case "tech_tree_change_name":
					player["tech_tree"]["ship_name"] = (string)args["new_name"];
					return section("tech_tree", "ship_name");
				case "tech_tree_level_up":
					// The buff's next level is in work (updating_buff) until its duration has passed, for its price
					// (tech_tree.json's levels: [duration, price]).
					var upgraded = (JsonObject)player["tech_tree"]["buffs"][(string)args["buff"]];
					var nextLevel = _data.dict("tech_tree.json")["objects"][(string)player["tech_tree"]["ident"]]["buffs"][(string)args["buff"]]["levels"][(int)upgraded["current_lvl"] + 1];
					pay((JsonArray)nextLevel[1]);
					player["tech_tree"]["updating_buff"] = new JsonObject { ["name"] = (string)args["buff"], ["activate_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)nextLevel[0] };
					return merge(section("tech_tree", "updating_buff"), section("wealth"));
				case "tech_tree_skip_time":
					return finishBuffWork(true);
				case "tournament_claim_rewards":
					// The finished tournament's rewards ([{place, rewards}]) of the player's place (its users' place) are
					// given, and it leaves the player's tournaments.
					var tournaments = (JsonObject)player["tournaments"]["available"];
					var tournament = tournaments[(string)message["id"]];
					var place = (int?)tournament?["users"]?[session.userId]?["place"];
					var prizes = ((tournament?["rewards"] as JsonArray) ?? new JsonArray()).Where(x => (int)x["place"] == place).SelectMany(x => (JsonArray)x["rewards"]);
					tournaments.Remove((string)message["id"]);
					var prize = reward(session, new JsonArray(prizes.Select(x => x.DeepClone()).ToArray()), events);
					return merge(prize, new JsonObject { ["tournaments"] = new JsonObject { ["available"] = new JsonObject { ["-" + message["id"]] = new JsonObject() } } });
				case "subscription_claim":
					// The active subscription's rewards are given, and its last accrual is now: a subscriptions_update event
					// gives it, on which the store redraws.
					var subscription = (JsonObject)player["subscriptions"]["active"][(string)args["ident"]];
					subscription["last_accure"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					var accrued = reward(session, subscription["rewards"]?.DeepClone() as JsonArray, events);
					events.Add(userEvent(session, "subscriptions_update", section("subscriptions", "active", (string)args["ident"])));
					return accrued;
				default:
					return new JsonObject();
			}
		}

		/// <summary>
		/// One item of the tier crafted as gear.json's craft names it: its price is taken from the wealth, each item
		/// of its recipe ([item, tier, count]) from the gear inventory, crafted in turn where the inventory lacks it,
		/// and the item joins the inventory ("item:tier").
		/// </summary>
		private void craftGear(string id, string tier)
		{
			var craft = _data.dict("gear.json")["items"][id]["tier"][tier]["craft"];
			pay((JsonArray)craft["price"]);
			var stock = (JsonObject)_data.player["inventory"]["by_type"]["gear"];
			foreach (var part in (JsonArray)craft["recipe"])
			{
				var partId = part[0] + ":" + part[1];
				for (int i = 0; i < (int)part[2]; i++)
				{
					if (((int?)stock[partId] ?? 0) == 0)
						craftGear((string)part[0], part[1].ToString());
					stock[partId] = (int)stock[partId] - 1;
				}
			}
			stock[id + ":" + tier] = ((int?)stock[id + ":" + tier] ?? 0) + 1;
		}

		/// <summary>A clan request's or invite's status while open, and once applied or rejected.</summary>
		private const int RequestOpen = 0, RequestApplied = 2, RequestRejected = 3;
		/// <summary>A sent invite's status in the invites log (none), which the client reads as requested.</summary>
		private const int InviteSent = -1;
		/// <summary>A clan request's type when it asks for a hero's cards, and its cooldown's name (clans.json's cooldowns).</summary>
		private const int HeroRequest = 0;
		private const string HeroRequestCooldown = "clan_hero_exp";
		/// <summary>A league war's status while it is prepared (league clans' war.status).</summary>
		private const string WarPrepared = "prepared";
		/// <summary>How the clan's times (events, invites) are written.</summary>
		private const string ClanTimeFormat = "yyyy-MM-dd HH:mm:ss";
		/// <summary>
		/// The parts of the player's clan that the clan holds, keyed by id (its requests, events, wars) and listed (its sent
		/// invites, candidates): a created clan starts them empty, and they leave with a left one.
		/// </summary>
		private static readonly string[] KeyedClanParts = { "requests", "requests_finalize", "events", "events_finished", "wars" };
		private static readonly string[] ListedClanParts = { "invites_log", "candidates" };

		/// <summary>The clan ranks, highest first, as clans.json's stash limits name them.</summary>
		private string[] clanRanks()
		{
			return ((JsonObject)_data.dict("clans.json")["stash"]["limits"]).Select(x => x.Key).ToArray();
		}

		/// <summary>The member's rank a step up (-1) or down (+1) the clan ranks, within them.</summary>
		private JsonObject clanRankStep(string userId, int step)
		{
			var ranks = clanRanks();
			var member = _data.player["clan"]["members"][userId];
			member["rank"] = ranks[Math.Clamp(Array.IndexOf(ranks, (string)member["rank"]) + step, 0, ranks.Length - 1)];
			keepMembers((string)_data.player["clan"]["id"], (JsonObject)_data.player["clan"]["members"]);
			return section("clan", "members", userId);
		}

		/// <summary>The leader (the highest rank) and the member swap ranks.</summary>
		private JsonObject clanLeaderChange(string userId)
		{
			var members = (JsonObject)_data.player["clan"]["members"];
			var leaderRank = clanRanks()[0];
			var leader = members.First(x => (string)x.Value["rank"] == leaderRank).Value;
			var rank = members[userId]["rank"].DeepClone();
			members[userId]["rank"] = leader["rank"].DeepClone();
			leader["rank"] = rank;
			keepMembers((string)_data.player["clan"]["id"], members);
			return section("clan", "members");
		}

		/// <summary>The member leaves the clan ("-members"); the info's size follows the members, and the clan window reads it.</summary>
		private JsonObject clanKick(string userId)
		{
			var clan = _data.player["clan"];
			var kicked = pick((JsonObject)clan["members"], new[] { userId });
			clan["members"].AsObject().Remove(userId);
			clan["info"]["size"] = clan["members"].AsObject().Count;
			keepMembers((string)clan["id"], (JsonObject)clan["members"]);
			return new JsonObject { ["clan"] = new JsonObject { ["-members"] = kicked, ["info"] = clan["info"].DeepClone() } };
		}

		/// <summary>
		/// The player leaves the clan (a destroyed one too): no clan id and no members, and what the player held of the clan
		/// leaves with it (its keyed and listed parts), as the client clears a left clan's requests, events and wars; the
		/// info goes with the diff, as the clan window closes on it. The clan that search, ladder and profiles read keeps the
		/// other members.
		/// </summary>
		private JsonObject clanLeave(string userId)
		{
			var clan = _data.player["clan"];
			var members = (JsonObject)clan["members"].DeepClone();
			var staying = (JsonObject)members.DeepClone();
			staying.Remove(userId);
			keepMembers((string)clan["id"], staying);
			clan["id"] = "";
			clan["members"] = new JsonObject();
			var left = merge(new JsonObject { ["id"] = "", ["-members"] = members, ["info"] = clan["info"]?.DeepClone() }, emptyClanParts(clan));
			return new JsonObject { ["clan"] = left };
		}

		/// <summary>
		/// Empties the parts of the player's clan that the clan holds, as a created clan starts them and a left one takes
		/// them: the diff removes a keyed part's keys ("-part") and gives a listed part empty.
		/// </summary>
		private static JsonObject emptyClanParts(JsonNode clan)
		{
			var diff = new JsonObject();
			foreach (var part in KeyedClanParts)
			{
				diff["-" + part] = new JsonArray(((clan[part] as JsonObject) ?? new JsonObject()).Select(x => (JsonNode)x.Key).ToArray());
				clan[part] = new JsonObject();
			}
			foreach (var part in ListedClanParts)
			{
				diff[part] = new JsonArray();
				clan[part] = new JsonArray();
			}
			return diff;
		}

		/// <summary>
		/// The join request closes, applied or rejected; an applied one's user joins the members at the lowest rank, and the
		/// info's size follows the members.
		/// </summary>
		private JsonObject clanRequestClose(string requestId, bool applied)
		{
			var clan = _data.player["clan"];
			var request = clan["requests"][requestId];
			request["status"] = applied ? RequestApplied : RequestRejected;
			var diff = section("clan", "requests", requestId);
			if (!applied)
				return diff;
			clan["members"][request["user_id"].ToString()] = new JsonObject { ["rank"] = clanRanks().Last() };
			clan["info"]["size"] = clan["members"].AsObject().Count;
			keepMembers((string)clan["id"], (JsonObject)clan["members"]);
			diff["clan"]["members"] = clan["members"].DeepClone();
			diff["clan"]["info"] = clan["info"].DeepClone();
			return withUsers(diff, clan["members"]);
		}

		/// <summary>
		/// The player joins the clan of clans.json at the lowest rank: its id, info (the clan's fields, its size the members)
		/// and members are the player's clan, with the members' users_info.
		/// </summary>
		private JsonObject clanJoin(Session session, string clanId)
		{
			var members = (JsonObject)_data.clans[clanId]["members"]?.DeepClone() ?? new JsonObject();
			members[session.userId] = new JsonObject { ["rank"] = clanRanks().Last() };
			keepMembers(clanId, members);
			var info = clanInfo(clanId);
			var clan = _data.player["clan"];
			clan["id"] = clanId;
			clan["info"] = info;
			clan["members"] = members;
			return withUsers(new JsonObject { ["clan"] = new JsonObject { ["id"] = clanId, ["info"] = info.DeepClone(), ["members"] = members.DeepClone() } }, members);
		}

		/// <summary>The clan of clans.json as the player's clan and users_info name it: its fields, no members or activities.</summary>
		private JsonObject clanInfo(string clanId)
		{
			var info = (JsonObject)_data.clans[clanId].DeepClone();
			info.Remove("members");
			info.Remove("activities");
			return info;
		}

		/// <summary>
		/// The clan that search, ladder and profiles read (clans.json's, none once destroyed) takes the members, its size their
		/// count; each user who was or is among them is named by it in players.json's users_info and game_profile, or, out of
		/// it, by no clan (unnamed).
		/// </summary>
		private void keepMembers(string clanId, JsonObject members)
		{
			var kept = _data.clans[clanId] as JsonObject;
			if (kept == null)
				return;
			var users = ((JsonObject)kept["members"] ?? new JsonObject()).Select(x => x.Key).Union(members.Select(x => x.Key)).ToArray();
			kept["members"] = members.DeepClone();
			kept["size"] = members.Count;
			foreach (var part in new[] { "users_info", "game_profile" })
				foreach (var user in users.Where(x => _data.players[part][x] != null))
					_data.players[part][user]["clan"] = members.ContainsKey(user) ? clanInfo(clanId) : new JsonObject { ["id"] = "", ["name"] = "" };
		}

		/// <summary>
		/// A war of the clan with the rival for the asked seconds: both clans of the division (league.json) hold it, its
		/// target, end and side, prepared, as the league window reads them; given as a clan_division_info event.
		/// </summary>
		private JsonObject clanWar(string clanId, string rivalId, int time)
		{
			var division = (string)_data.league["meta"]["division"];
			var clans = _data.league["divisions"][division]["clans"];
			var end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + time;
			var changed = new JsonObject();
			foreach (var (id, target, side) in new[] { (clanId, rivalId, "attackers"), (rivalId, clanId, "defenders") })
			{
				clans[id]["war"] = new JsonObject { ["target"] = target, ["ended_at"] = end, ["side"] = side, ["status"] = WarPrepared };
				changed[id] = new JsonObject { ["war"] = clans[id]["war"].DeepClone() };
			}
			return new JsonObject { ["name"] = "clan_division_info", ["divisions"] = new JsonObject { [division] = new JsonObject { ["clans"] = changed } } };
		}

		/// <summary>The clan's run of the event starts now, open for its duration (clan_events/IDENT.json), with no points yet.</summary>
		private JsonObject clanEventStart(string ident)
		{
			var now = DateTime.UtcNow;
			_data.player["clan"]["events"][ident] = new JsonObject {
				["id"] = ident + "_" + DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["ident"] = ident, ["value"] = 0, ["status"] = "open",
				["started_at"] = now.ToString(ClanTimeFormat), ["ended_at"] = now.AddSeconds((int)_data.dict("clan_events/" + ident + ".json")["duration"]).ToString(ClanTimeFormat),
				["data"] = new JsonObject()
			};
			return section("clan", "events", ident);
		}

		/// <summary>
		/// A clan boss battle's end: the progress points of the boss's stages whose troops it beat (as the end window adds
		/// them) join the clan's run and the player's part of it (diff, and count of battles), and a won battle gives the
		/// clan points of the stage after the run's value (clan_events/IDENT.json's ranges: [points, additional, clan
		/// reward]), as the boss window names the battle's reward.
		/// </summary>
		private JsonObject clanBossEnd(Session session, string eventId, bool won, int setsKilled, JsonArray events)
		{
			var clanEvent = ((JsonObject)_data.player["clan"]["events"]).First(x => (string)x.Value["id"] == eventId || x.Key == eventId);
			var template = _data.dict("clan_events/" + clanEvent.Value["ident"] + ".json");
			var ranges = (JsonArray)template["ranges"];
			var next = ranges[Math.Min(ranges.Count(x => (int)clanEvent.Value["value"] >= (int)x[0]), ranges.Count - 1)];
			var points = ((JsonArray)template["stages"]).Take(setsKilled).Sum(x => (int)x["progress_points"]);
			clanEvent.Value["value"] = (int)clanEvent.Value["value"] + points;
			var mine = clanEvent.Value["data"][session.userId] ??= new JsonObject { ["diff"] = 0, ["count"] = 0 };
			mine["diff"] = (int)mine["diff"] + points;
			mine["count"] = (int)mine["count"] + 1;
			var given = reward(session, won ? new JsonArray(new JsonArray("clan_points", (int)next[2])) : null, events);
			return merge(given, section("clan", "events", clanEvent.Key));
		}

		/// <summary>
		/// A clan war battle's end: the player's fight is over (no target), counted in its battles and victories, and the
		/// loser (the rival of a won battle, else the player) is out (live 0), as the client reads a fight's end; the war's
		/// state is the answer, on which the sea waits again.
		/// </summary>
		private JsonObject clanWarEnd(string userId, string warId, string rivalId, bool won)
		{
			var war = _data.player["clan"]["wars"][warId];
			var ours = (string)war["attacker"] == (string)_data.player["clan"]["id"] ? "attackers" : "defenders";
			var me = war["data"][ours]["users"][userId];
			me["target"] = "0";
			me["battles"] = (int)me["battles"] + 1;
			me["victory"] = (int)me["victory"] + (won ? 1 : 0);
			(won ? war["data"][ours == "attackers" ? "defenders" : "attackers"]["users"][rivalId] : me)["live"] = 0;
			return section("clan", "wars", warId);
		}

		/// <summary>
		/// The player's open request for the hero's cards, its goal what the hero lacks for its next level (heroes/ID.json's
		/// levels, less the hero's exp), in the clan's requests, and the next request's cooldown for clans.json's
		/// clan_hero_exp seconds; its message goes to the clan's chat room, where the chat shows its card.
		/// </summary>
		private JsonObject clanHeroRequest(Session session, string heroId)
		{
			var clan = _data.player["clan"];
			var hero = _data.player["heroes"]["by_id"][heroId];
			var levels = (JsonArray)_data.dict("heroes/" + heroId + ".json")["levels"];
			var level = (int)hero["l"];
			var number = clan["requests"].AsObject().Count + 1;
			while (clan["requests"]["req_" + number] != null)
				number++;
			var requestId = "req_" + number;
			clan["requests"][requestId] = new JsonObject {
				["id"] = requestId, ["type"] = HeroRequest, ["user_id"] = long.Parse(session.userId),
				["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["status"] = RequestOpen,
				["data"] = new JsonObject { ["hero"] = heroId, ["count"] = 0, ["goal"] = (int)levels[level]["exp"] - (int)levels[level - 1]["exp"] - (int)hero["exp"], ["info"] = new JsonObject() }
			};
			var room = "clan_" + clan["id"];
			if (toChat != null && _data.chatRooms[room] != null)
				toChat(new JsonArray(ChatCommands.newMessage(_data.chatRooms, room, session.userId, "request", "request_id:" + requestId)));
			clan["cooldowns"][HeroRequestCooldown] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)_data.dict("clans.json")["cooldowns"][HeroRequestCooldown];
			var diff = section("clan", "requests", requestId);
			diff["clan"]["cooldowns"] = clan["cooldowns"].DeepClone();
			return diff;
		}

		/// <summary>
		/// The opened booster taken from the inventory, and what boosters.json says it holds: each of its all_of and one
		/// of its one_of, an amount in [min, max] of heroes whose rarity (heroes/ID.json), or of gear items whose faction
		/// (gear.json, at the item's first tier), is the entry's column_name.
		/// </summary>
		private JsonArray boosterContents(string id)
		{
			var booster = _data.dict("boosters.json")["objects"][id];
			var entries = ((booster["all_of"] as JsonArray) ?? new JsonArray()).ToList();
			if (booster["one_of"] is JsonObject oneOf && oneOf.Count > 0)
				entries.Add(oneOf.ElementAt(_random.Next(oneOf.Count)).Value);
			var rewards = new JsonArray(new JsonArray("inventory", id, -1));
			var gear = (JsonObject)_data.dict("gear.json")["items"];
			foreach (var entry in entries)
			{
				var column = (string)(entry["hero"]?["hero_id"] ?? entry["gear"]["gear_id"])["column_name"];
				var ids = entry["hero"] != null
					? _data.dict("heroes.json")["list"].AsArray().Select(x => (string)x).Where(x => (string)_data.dict("heroes/" + x + ".json")["rarity"] == column).ToArray()
					: gear.Where(x => (string)x.Value["faction"] == column).Select(x => x.Key + ":" + ((JsonObject)x.Value["tier"]).First().Key).ToArray();
				for (int i = _random.Next((int)entry["amount"][0], (int)entry["amount"][1] + 1); i > 0; i--)
					rewards.Add(entry["hero"] != null ? new JsonArray("hero_exp", ids[_random.Next(ids.Length)], 1) : new JsonArray("inventory", ids[_random.Next(ids.Length)], 1));
			}
			return rewards;
		}

		/// <summary>The price of the hero's rarity in a price list of heroes.json, which lists them in the order of Rarities.</summary>
		private JsonArray rarityPrice(JsonNode byRarity, string heroId)
		{
			return (JsonArray)byRarity[Array.IndexOf(Rarities, (string)_data.dict("heroes/" + heroId + ".json")["rarity"])];
		}

		/// <summary>
		/// The premium of a hero's paid stamina skip, as the client prices it from heroes.json's stamina and the weight of
		/// the hero's level (heroes/ID.json: its parameters up to level 1): a full refill costs min_price and grows with the
		/// weight above 145 towards max_price; the share of a full refill still to wait (the hero's stamina cooldown and the
		/// battles' worth of stamina it lacks) is paid, within min_price and max_price, rounded up; none once the wait is
		/// within free_time_left.
		/// </summary>
		private int skipPrice(string heroId)
		{
			var stamina = _data.dict("heroes.json")["stamina"];
			var template = _data.dict("heroes/" + heroId + ".json");
			var hero = _data.player["heroes"]["by_id"][heroId];
			int restore = (int)stamina["restore_time"], cost = (int)stamina["battle_cost"], min = (int)stamina["min_price"], max = (int)stamina["max_price"];
			var full = (int)template["parameters"]["stamina"] != 0 ? (int)template["parameters"]["stamina"] : (int)stamina["maximum"][(string)template["rarity"]];
			var weight = (float)((int)hero["l"] <= 1 ? template["parameters"] : template["levels"][(int)hero["l"]])["weight"];
			var cooldown = (string)hero["status"] == "on_duty" ? (long)hero["stamina_left"] : (long)hero["stamina_timestamp"] - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var wait = cooldown + ((full - (int)hero["stamina"]) / cost - 1) * restore;
			if (wait <= (int)stamina["free_time_left"])
				return 0;
			var refill = (float)(max - min) / 4306f * (float)Math.Pow(weight - 145f, 0.82f) + min;
			return (int)Math.Ceiling(Math.Max(min, Math.Min(max, refill * wait / (full / cost * restore))));
		}

		/// <summary>
		/// The tech tree's buff in work (updating_buff) takes its next level and the work ends: at a skip for the premium
		/// that tech_tree.json's time_skip_minute_price_prem gives the time left, else once its time has passed.
		/// </summary>
		private JsonObject finishBuffWork(bool skip)
		{
			var techTree = (JsonObject)_data.player["tech_tree"];
			var work = techTree["updating_buff"];
			var left = work == null ? 0 : (long)work["activate_time"] - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			if (work == null || (left > 0 && !skip))
				return section("tech_tree");
			if (left > 0)
				pay(new JsonArray(new JsonArray("premium", (int)Math.Ceiling((double)_data.dict("tech_tree.json")["settings"]["time_skip_minute_price_prem"] / 60 * left))));
			var buff = techTree["buffs"][(string)work["name"]];
			buff["current_lvl"] = (int)buff["current_lvl"] + 1;
			techTree.Remove("updating_buff");
			var diff = new JsonObject { ["buffs"] = new JsonObject { [(string)work["name"]] = buff.DeepClone() }, ["-updating_buff"] = (string)work["name"] };
			return merge(new JsonObject { ["tech_tree"] = diff }, section("wealth"));
		}

		/// <summary>The heroes of the ids as the player holds them.</summary>
		private JsonArray heroesHeld(JsonArray ids)
		{
			return new JsonArray(ids.Select(x => _data.player["heroes"]["by_id"][(string)x].DeepClone()).ToArray());
		}

		/// <summary>Takes the price ([[currency, amount], ...]) from the player's wealth.</summary>
		private void pay(JsonArray price)
		{
			var wealth = (JsonObject)_data.player["wealth"];
			foreach (var part in price)
				wealth[(string)part[0]] = (int)wealth[(string)part[0]] - (int)part[1];
		}

		/// <summary>Keeps the field of the player's own game_profile and gives that profile as the diff.</summary>
		private JsonObject profile(Session session, string field, JsonNode value)
		{
			_data.player["game_profile"][session.userId][field] = value?.DeepClone();
			return section("game_profile", session.userId);
		}

		/// <summary>The player's state at the path, as a diff of the same path.</summary>
		private JsonObject section(params string[] path)
		{
			JsonNode node = _data.player;
			foreach (var step in path)
				node = node?[step];
			var diff = (JsonNode)node?.DeepClone() ?? new JsonObject();
			for (int i = path.Length - 1; i >= 0; i--)
				diff = new JsonObject { [path[i]] = diff };
			return (JsonObject)diff;
		}

		/// <summary>The diff with users_info (players.json) of the members' ids, as the client lists members from it.</summary>
		private JsonObject withUsers(JsonObject diff, JsonNode members)
		{
			if (members is JsonObject byId)
				diff["users_info"] = pick((JsonObject)_data.players["users_info"], byId.Select(x => x.Key).ToArray());
			return diff;
		}

		private static JsonObject merge(JsonObject diff, JsonObject more)
		{
			foreach (var part in more.ToArray())
			{
				more.Remove(part.Key);
				diff[part.Key] = part.Value;
			}
			return diff;
		}

		/// <summary>
		/// A new clan of the asked fields, led by the player, with no requests, sent invites, events or wars, kept in clans
		/// with its members and no activities yet, for clans.json's create_price; a name that a clan of clans.json has
		/// already is answered with service_clan.result error "name_is_already_use".
		/// </summary>
		private JsonObject clanCreate(Session session, JsonObject args)
		{
			var name = (string)args["name"];
			if (_data.clans.Any(x => (string)x.Value["name"] == name))
				return new JsonObject { ["service_clan"] = new JsonObject { ["result"] = new JsonObject { ["status"] = "error", ["message"] = "name_is_already_use" } } };
			var id = (_data.clans.Select(x => int.Parse(x.Key)).Max() + 1).ToString();
			var info = (JsonObject)args.DeepClone();
			info["created_at"] = DateTimeOffset.UtcNow.ToString("yyyy-MM-dd");
			info["size"] = 1;
			_data.clans[id] = info.DeepClone();
			_data.clans[id]["id"] = id;
			_data.clans[id]["clan_id"] = id;
			var clan = new JsonObject {
				["id"] = id, ["info"] = info,
				["members"] = new JsonObject { [session.userId] = new JsonObject { ["rank"] = "clan_leader" } }, ["invites"] = new JsonObject()
			};
			emptyClanParts(clan);
			_data.clans[id]["activities"] = new JsonObject();
			keepMembers(id, (JsonObject)clan["members"]);
			_data.player["clan"] = clan.DeepClone();
			pay((JsonArray)_data.dict("clans.json")["settings"]["create_price"]);
			return merge(new JsonObject {
				["clan"] = clan,
				["service_clan"] = new JsonObject { ["result"] = new JsonObject { ["status"] = "ok", ["message"] = string.Empty } }
			}, section("wealth"));
		}

		/// <summary>
		/// The state that data/server/checks.json gives each asked id of the type (or of all its ids),
		/// kept and answered under the type's path.
		/// </summary>
		private JsonObject check(string type, JsonArray askedIds)
		{
			var entry = _data.checks[type] as JsonObject;
			if (entry == null)
				return new JsonObject();
			var states = (JsonObject)entry["states"];
			var keys = askedIds == null ? states.Select(x => x.Key).ToArray() : askedIds.Select(x => x.ToString()).ToArray();
			var answer = new JsonObject();
			var path = ((string)entry["path"]).Split('.');
			JsonObject section = _data.player, part = answer;
			foreach (var step in path)
			{
				if (section[step] == null)
					section[step] = new JsonObject();
				section = (JsonObject)section[step];
				part = (JsonObject)(part[step] = new JsonObject());
			}
			foreach (var id in keys.Where(states.ContainsKey))
			{
				var state = (JsonObject)states[id];
				if (section[id] == null)
					section[id] = new JsonObject();
				foreach (var field in state)
					section[id][field.Key] = field.Value.DeepClone();
				part[id] = state.DeepClone();
			}
			return answer;
		}

		/// <summary>
		/// A new battle: the enemies of the mission's episode (the player's mission state, else the
		/// episode's troop in missions.json), or the rival team the request names, or those
		/// battles.json gives the battle type ("default" for a type it does not name), with the
		/// preview fields of battles.json; a clan war battle's rival is the first of the other side
		/// in the war's data.
		/// </summary>
		private JsonObject battlePreview(string type, JsonObject parameters)
		{
			var mission = (string)parameters?["mission"];
			var episode = (string)parameters?["episode"];
			var id = string.Format("{0}_{1}", type, _battles.Count + 1);
			var battle = (JsonObject)_data.battles["preview"].DeepClone();
			JsonNode enemy = null;
			if (mission != null && episode != null)
			{
				enemy = _data.player["missions"]?["active"]?[mission]?["episodes"]?[episode]?["enemy"]?.DeepClone();
				if (enemy == null)
					enemy = enemies((JsonArray)episodeTemplate(mission, episode)["troop"]);
			}
			var war = _data.player["clan"]?["wars"]?[(string)parameters?["war_id"] ?? string.Empty];
			if (war != null)
			{
				var rivals = (string)war["attacker"] == (string)_data.player["clan"]["id"] ? "defenders" : "attackers";
				var rivalId = (string)war["data"]?[rivals]?["vector"]?[0];
				battle["battle_params"] = new JsonObject { ["rival_id"] = rivalId };
				parameters["enemy_id"] = rivalId;
			}
			battle["enemy"] = enemy ?? rivalTeam(parameters) ?? (_data.battles["enemies"][type] ?? _data.battles["enemies"]["default"]).DeepClone();
			_battles[id] = new JsonObject { ["type"] = type, ["mission"] = mission, ["episode"] = episode, ["ident"] = (string)parameters?["ident"], ["enemy_id"] = (string)parameters?["enemy_id"],
				["event_id"] = (string)parameters?["event_id"], ["war_id"] = war == null ? null : (string)parameters["war_id"], ["battle"] = battle.DeepClone() };
			return new JsonObject { ["battle"] = new JsonObject { [id] = battle } };
		}

		/// <summary>
		/// The team the request names: a PvP ship's (ident = ship group, enemy_id), a PvP building's
		/// troops (ident), a clan event's first stage (event_id), another player's defenders
		/// (enemy_id, from players.json); null when the data has none.
		/// </summary>
		private JsonNode rivalTeam(JsonObject parameters)
		{
			var ident = (string)parameters?["ident"];
			var enemyId = (string)parameters?["enemy_id"];
			var eventId = (string)parameters?["event_id"];
			var team = ident == null ? null
				: _data.player["pvp_ships"]?[ident]?["active"]?[enemyId ?? string.Empty]?["team"]
					?? _data.player["pvp_buildings"]?["by_id"]?[ident]?["building_data"]?["troops"];
			if (team == null && eventId != null)
			{
				var clanEvent = ((JsonObject)_data.player["clan"]?["events"])?.FirstOrDefault(x => (string)x.Value["id"] == eventId || x.Key == eventId).Value;
				if (clanEvent != null)
					team = _data.dict("clan_events/" + clanEvent["ident"] + ".json")["stages"]?[0]?["troops"];
			}
			if (team == null && enemyId != null)
				team = _data.players["game_profile"]?[enemyId]?["defenders"]?["defenders"]?["team"];
			return team?.DeepClone();
		}

		/// <summary>
		/// The prices that the battle's preview names: a PvP ship's battle_price (its ship group's), and an auto battle's
		/// autobattle_price.
		/// </summary>
		private JsonArray battlePrice(JsonObject battleData, bool auto)
		{
			var ship = (string)battleData["type"] == "pvp_ship" ? _data.player["pvp_ships"]?[(string)battleData["ident"]]?["battle_price"] as JsonArray : null;
			var parts = (ship ?? new JsonArray()).Concat(auto ? (JsonArray)battleData["battle"]["autobattle_price"] : new JsonArray());
			return new JsonArray(parts.Select(x => x.DeepClone()).ToArray());
		}

		/// <summary>The named fields of the battle's preview, under battle.{id}.</summary>
		private JsonObject battle(string id, params string[] fields)
		{
			var preview = (JsonObject)_battles[id]["battle"];
			var answer = new JsonObject();
			foreach (var field in fields)
				answer[field] = preview[field]?.DeepClone();
			return new JsonObject { ["battle"] = new JsonObject { [id] = answer } };
		}

		private JsonObject episodeTemplate(string mission, string episode)
		{
			return (JsonObject)_data.dict("missions.json")["objects"][mission]["episodes"][episode];
		}

		/// <summary>The action of the battle's episode in missions.json, or null for a battle of no episode.</summary>
		private JsonObject episodeAction(JsonObject battleData, string action)
		{
			var episode = (string)battleData["episode"];
			return episode == null ? null : episodeTemplate((string)battleData["mission"], episode)["actions"]?[action] as JsonObject;
		}

		/// <summary>
		/// What a battle's end gives, from the data of its kind: a won episode of an active mission finishes as
		/// mission_action's win does, with its rewards; a lost episode gives its lose action's rewards; a won PvP ship battle
		/// gives the ship group's battle_rewards.
		/// </summary>
		private JsonObject battleRewards(Session session, JsonObject battleData, bool won, JsonArray events)
		{
			var mission = (string)battleData["mission"];
			if (won && _data.player["missions"]?["active"]?[mission ?? string.Empty] != null && battleData["episode"] != null)
				return missionAction(session, mission, (string)battleData["episode"], "win", events);
			var rewards = won && (string)battleData["type"] == "pvp_ship" ? _data.player["pvp_ships"]?[(string)battleData["ident"]]?["battle_rewards"]
				: episodeAction(battleData, won ? "win" : "lose")?["rewards"];
			return reward(session, rewards as JsonArray, events);
		}

		/// <summary>
		/// The parent mission's episode started: it turns active in the parent, and the mission it opens (its
		/// submission_id, else its own id) starts as missions.json starts it, its initial episodes active, each
		/// battle with the enemies of its troop.
		/// </summary>
		private JsonObject missionStart(string mission, string episode)
		{
			var active = (JsonObject)_data.player["missions"]["active"];
			var parent = active[mission] as JsonObject ?? newMission(mission, new JsonArray());
			if (!((JsonArray)parent["active_episodes"]).Any(x => (string)x == episode))
				((JsonArray)parent["active_episodes"]).Add(episode);
			var opened = (string)episodeTemplate(mission, episode)["submission_id"] ?? episode;
			var child = newMission(opened, (JsonArray)_data.dict("missions.json")["objects"][opened]["initial_episodes"].DeepClone());
			keep(_data.player["missions"].AsObject(), "active", mission, parent);
			keep(_data.player["missions"].AsObject(), "active", opened, child);
			return new JsonObject { ["missions"] = new JsonObject { ["active"] = new JsonObject { [mission] = parent.DeepClone(), [opened] = child.DeepClone() } } };
		}

		private JsonObject newMission(string mission, JsonArray activeEpisodes)
		{
			var episodes = new JsonObject();
			foreach (var episode in activeEpisodes.Select(x => (string)x))
				if (episodeTemplate(mission, episode)["troop"] is JsonArray troop)
					episodes[episode] = new JsonObject { ["enemy"] = enemies(troop), ["level"] = episodeTemplate(mission, episode)["level"]?.DeepClone() };
			return new JsonObject {
				["id"] = mission, ["mid"] = mission, ["level"] = (int)_data.dict("missions.json")["objects"][mission]["level"],
				["active_episodes"] = activeEpisodes, ["finished_episodes"] = new JsonArray(), ["episodes"] = episodes
			};
		}

		internal static JsonArray enemies(JsonArray troop)
		{
			return new JsonArray(troop.Select(x => (JsonNode)new JsonObject { ["id"] = (string)x["id"], ["l"] = (int)x["level"] }).ToArray());
		}

		/// <summary>
		/// The episode's action in missions.json: the episode moves to finished, the action's next
		/// episodes become active, and its rewards are given.
		/// </summary>
		private JsonObject missionAction(Session session, string mission, string episode, string action, JsonArray events)
		{
			var template = episodeTemplate(mission, episode)["actions"]?[action] as JsonObject;
			var state = (JsonObject)_data.player["missions"]["active"][mission];
			var active = ((JsonArray)state["active_episodes"]).Select(x => x.ToString()).Where(x => x != episode);
			var next = ((JsonArray)template?["next"])?.Select(x => x.ToString()) ?? Enumerable.Empty<string>();
			state["active_episodes"] = new JsonArray(active.Concat(next).Select(x => (JsonNode)x).ToArray());
			((JsonArray)state["finished_episodes"]).Add(episode);
			var answer = reward(session, template?["rewards"] as JsonArray, events);
			answer["missions"] = new JsonObject { ["active"] = new JsonObject { [mission] = state.DeepClone() } };
			return answer;
		}

		/// <summary>
		/// The rewards ([name, value], ["inventory", item, count] or ["hero_exp", hero, cards]) as the command's diff; the
		/// player's new totals go in a "sync" event after it.
		/// </summary>
		private JsonObject reward(Session session, JsonArray rewards, JsonArray events)
		{
			var given = new JsonObject();
			var totals = new JsonObject();
			foreach (var item in rewards ?? new JsonArray())
			{
				var kind = (string)item[0];
				if (kind == "inventory")
				{
					var type = ((JsonObject)_data.dict("gear.json")["items"]).ContainsKey(((string)item[1]).Split(':')[0]) ? "gear" : "booster";
					add(_data.player, new[] { "inventory", "by_type", type, (string)item[1] }, (int)item[2], given, totals);
				}
				else if (kind == "hero_exp")
					add(_data.player, new[] { "heroes", "by_id", (string)item[1], "exp" }, (int)item[2], given, totals);
				else
					add(_data.player, kind == "exp" ? new[] { "exp" } : new[] { "wealth", kind }, (int)item[1], given, totals);
			}
			events.Add(userEvent(session, SyncEvent, totals));
			var level = playerLevel((int?)_data.player["exp"] ?? 0);
			if (level > ((int?)_data.player["level"] ?? 1))
			{
				_data.player["level"] = level;
				events.Add(userEvent(session, "level_up", new JsonObject { ["level"] = level }));
			}
			return given;
		}

		/// <summary>The player's level for exp, by the thresholds of settings.json's user_exp (as the client reckons them).</summary>
		private int playerLevel(long exp)
		{
			var settings = _data.dict("settings.json")["user_exp"];
			Func<int, long> threshold = l => (long?)settings["override"]?[l.ToString()] ?? (long)settings["base"] * (l - 1) + (long)settings["step"] * (((long)Math.Pow(l, 3) - 7 * l) / 6 + 1);
			var level = 1;
			while (threshold(level + 1) <= exp) level++;
			return level;
		}

		/// <summary>Adds value at path in the player; given gets the value, totals the new sum.</summary>
		private static void add(JsonObject player, string[] path, int value, JsonObject given, JsonObject totals)
		{
			for (int i = 0; i < path.Length - 1; i++)
			{
				player = (JsonObject)(player[path[i]] ?? (player[path[i]] = new JsonObject()));
				given = (JsonObject)(given[path[i]] ?? (given[path[i]] = new JsonObject()));
				totals = (JsonObject)(totals[path[i]] ?? (totals[path[i]] = new JsonObject()));
			}
			var key = path[path.Length - 1];
			var sum = ((int?)player[key] ?? 0) + value;
			player[key] = sum;
			given[key] = ((int?)given[key] ?? 0) + value;
			totals[key] = sum;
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

		/// <summary>
		/// Whether the clan meets clan_search's filters: its name, its clan points (score) and members (size) from the
		/// asked ones, its country (region) where one is asked, and with available the client's join check (ClanModel): the
		/// player in no clan, the player's power (users_info) and rating reaching the clan's min_power and min_rating, the
		/// clan at no war.
		/// </summary>
		private bool clanMeets(JsonNode clan, JsonObject args, string userId)
		{
			var region = (string)args?["region"];
			var joinable = string.IsNullOrEmpty((string)_data.player["clan"]?["id"]) && atLeast(_data.players["users_info"][userId]?["power"], clan["min_power"])
				&& atLeast(_data.player["rating"]?["player"], clan["min_rating"]) && (bool?)clan["on_war"] != true;
			return matches(clan, (string)args?["name"]) && atLeast(clan["score"], args?["rating"]) && atLeast(clan["size"], args?["size"])
				&& (string.IsNullOrEmpty(region) || (string)clan["region"] == region) && ((int?)args?["available"] != 1 || joinable);
		}

		/// <summary>
		/// Whether the user meets user_search's filters: the name, rating and power from the asked ones, and with
		/// is_not_clan_member no clan (its clan unnamed, as the client's invite check reads it).
		/// </summary>
		private static bool userMeets(JsonNode user, JsonObject args)
		{
			return matches(user, (string)args?["name"]) && atLeast(user["rating"], args?["rating"]) && atLeast(user["power"], args?["power"])
				&& ((int?)args?["is_not_clan_member"] != 1 || string.IsNullOrEmpty((string)user["clan"]?["name"]));
		}

		/// <summary>Whether the value reaches the least one asked (none asked: any).</summary>
		private static bool atLeast(JsonNode value, JsonNode least)
		{
			return ((int?)value ?? 0) >= ((int?)least ?? 0);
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
	/// sent messages in memory (chunks of ChunkSize) and gives them as "new_message"; get_history
	/// gives the asked chunk as "history"; create_private_room adds a private room and gives it as
	/// "meta", leave_private_room removes it ("-rooms"); a ban or unban of a room's member is kept in
	/// the room's bans and given as "meta"; a reported message is marked and given as "change_message".
	/// </summary>
	public class ChatCommands : ICommands
	{
		/// <summary>Messages a history chunk holds.</summary>
		private const int ChunkSize = 20;
		private const int PrivateRoomType = 20;

		private readonly DataStore _data;

		public ChatCommands(DataStore data)
		{
			_data = data;
		}

		public void onSignedIn(Session session)
		{
			JsonNode rooms;
			lock (_data.sync)
				rooms = _data.chatRooms.DeepClone();
			session.push(new JsonArray(meta((JsonObject)rooms)));
		}

		/// <summary>
		/// Keeps the rooms and messages of pushed events (another player's private message) in the rooms the
		/// stand-in answers from, as the server that sent them would hold them.
		/// </summary>
		public void pushed(JsonArray events)
		{
			lock (_data.sync)
				foreach (var e in events)
				{
					var rooms = (e["meta"]?["rooms"] ?? e["rooms"]) as JsonObject;
					foreach (var room in rooms ?? new JsonObject())
						if (_data.chatRooms[room.Key] == null)
							_data.chatRooms[room.Key] = room.Value.DeepClone();
						else if ((string)e["name"] == "new_message")
							foreach (var m in room.Value["message"].AsArray())
								_data.chatRooms[room.Key]["message"].AsArray().Add(m.DeepClone());
				}
		}

		private static JsonObject meta(JsonObject rooms)
		{
			return new JsonObject { ["name"] = "meta", ["meta"] = new JsonObject { ["rooms"] = rooms } };
		}

		public JsonArray handle(Session session, string name, JsonObject message)
		{
			var events = new JsonArray(GameCommands.userEvent(session, name, new JsonObject()));
			var roomId = (string)message["room_id"];
			lock (_data.sync)
			{
				if (name == "create_private_room")
				{
					var target = (string)message["target_id"];
					var id = string.Format("private_{0}_{1}", session.userId, target);
					_data.chatRooms[id] = new JsonObject {
						["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["type"] = PrivateRoomType,
						["members"] = new JsonArray(session.userId, target),
						["last_history_chunk"] = 1, ["last_history_chunk_ident"] = 0, ["message"] = new JsonArray()
					};
					events.Add(meta(new JsonObject { [id] = _data.chatRooms[id].DeepClone() }));
					return events;
				}
				var room = roomId == null ? null : _data.chatRooms[roomId] as JsonObject;
				if (room == null)
					return events;
				if (name == "leave_private_room")
				{
					_data.chatRooms.Remove(roomId);
					events.Add(new JsonObject { ["name"] = "meta", ["meta"] = new JsonObject { ["-rooms"] = new JsonArray(roomId) } });
					return events;
				}
				if (room["message"] == null)
					room["message"] = new JsonArray();
				var messages = (JsonArray)room["message"];
				if (name == "ban_user_on_chat" || name == "unban_user_on_chat")
				{
					// The player's bans of the room's other member, as the client reads them (bans keyed by user id).
					var target = message["target_id"]?.ToString();
					if (room["bans"] == null)
						room["bans"] = new JsonObject();
					var bans = (JsonObject)room["bans"];
					if (name == "ban_user_on_chat")
						bans[target] = new JsonObject { ["expired_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)message["duration"], ["reason"] = "" };
					else
						bans.Remove(target);
					events.Add(meta(new JsonObject { [roomId] = name == "ban_user_on_chat" ? new JsonObject { ["bans"] = bans.DeepClone() } : new JsonObject { ["-bans"] = new JsonArray(target) } }));
				}
				else if (name == "report_chat_message")
				{
					// The reported message's new status, as the client reads it (change_message: parameters and req).
					var req = new JsonObject { ["chunk"] = (int)message["chunk"], ["chunk_ident"] = (int)message["chunk_ident"], ["room_id"] = roomId };
					foreach (var m in messages.Where(x => (int)x["chunk"] == (int)req["chunk"] && (int)x["chunk_ident"] == (int)req["chunk_ident"]))
						m["status"] = "reported";
					events.Add(new JsonObject { ["name"] = "change_message", ["parameters"] = new JsonObject { ["status"] = "reported" }, ["req"] = req });
				}
				else if (name == "send_message")
				{
					var sent = newMessage(_data.chatRooms, roomId, session.userId, "text", (string)message["message"]);
					messages.Add(sent["rooms"][roomId]["message"][0].DeepClone());
					events.Add(sent);
				}
				else if (name == "get_history")
				{
					var chunkId = (int?)message["chunk_id"] ?? 0;
					var history = messages.Where(x => (int)x["chunk"] == chunkId).Select(x => x.DeepClone()).ToArray();
					events.Add(roomEvent("history", roomId, new JsonObject {
						["history"] = new JsonArray(new JsonArray(history)), ["last_history_chunk"] = room["last_history_chunk"]?.DeepClone()
					}));
				}
			}
			return events;
		}

		/// <summary>
		/// The user's next message in the room (chunks of ChunkSize), as its new_message event; the room keeps it once it is
		/// sent or pushed.
		/// </summary>
		public static JsonObject newMessage(JsonObject rooms, string roomId, string userId, string type, string text)
		{
			var room = rooms[roomId];
			var chunk = (int?)room["last_history_chunk"] ?? 1;
			var inChunk = ((JsonArray)room["message"] ?? new JsonArray()).Count(x => (int)x["chunk"] == chunk);
			if (inChunk >= ChunkSize)
			{
				chunk++;
				inChunk = 0;
			}
			room["last_history_chunk"] = chunk;
			room["last_history_chunk_ident"] = inChunk;
			var sent = new JsonObject {
				["chunk"] = chunk, ["chunk_ident"] = inChunk, ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				["user_id"] = long.Parse(userId), ["message"] = text, ["type"] = type, ["status"] = "not_moderated", ["room_id"] = roomId
			};
			return roomEvent("new_message", roomId, new JsonObject {
				["message"] = new JsonArray(sent), ["last_history_chunk"] = chunk, ["last_history_chunk_ident"] = inChunk
			});
		}

		private static JsonObject roomEvent(string name, string roomId, JsonObject room)
		{
			return new JsonObject { ["name"] = name, ["rooms"] = new JsonObject { [roomId] = room } };
		}
	}
}
