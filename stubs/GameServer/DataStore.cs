// Part of the server stand-in (stubs/GameServer): a plain stand-in for the game's servers.
// The data it serves, read from data/: dict/ holds the client's dictionaries, l10n/ one JSON of
// texts per locale, server/ the player, clans, other players, chat rooms, the lobby's state, battle
// previews, check answers and the league the servers answer with; push/ holds example push files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class DataStore
	{
		public const string DictPath = "/s/dict";
		public const string BundlesPath = "/s/bundles/Android/";

		/// <summary>Files by path on the server, e.g. "/s/dict/heroes.json" or "/l10n/en_US/l.lng".</summary>
		public readonly SortedDictionary<string, byte[]> files = new SortedDictionary<string, byte[]>();
		public readonly byte[] dictZip;
		public readonly string fileList;
		public readonly string checksums;

		public readonly JsonObject player;
		public readonly JsonObject clans;
		public readonly JsonObject players;
		public readonly JsonObject chatRooms;
		public readonly JsonObject battles;
		public readonly JsonObject checks;
		public readonly JsonObject league;
		public readonly string lobbyFile;
		public readonly object sync = new object();

		private readonly Dictionary<string, string> _localPaths = new Dictionary<string, string>();

		public DataStore(string dir)
		{
			var dictDir = Path.Combine(dir, "dict");
			foreach (var file in Directory.GetFiles(dictDir, "*", SearchOption.AllDirectories))
			{
				var local = Path.GetRelativePath(dictDir, file).Replace('\\', '/');
				add(DictPath + "/" + local, local, File.ReadAllBytes(file));
			}
			foreach (var file in Directory.GetFiles(Path.Combine(dir, "l10n"), "*.json"))
			{
				var locale = Path.GetFileNameWithoutExtension(file);
				add(string.Format("/l10n/{0}/l.lng", locale), string.Format("localization/{0}/l.lng", locale), zlib(File.ReadAllBytes(file)));
				// The partner texts the client merges under its own: none here.
				add(string.Format("/meia/{0}/l.lng", locale), string.Format("localization-meia/{0}/l.lng", locale), zlib(utf8("{}")));
			}

			// Revision list: a header line, then "/path revision size" lines; the bundles that
			// bundles.json names are listed too, as empty files.
			var catalogue = JsonNode.Parse(File.ReadAllText(Path.Combine(dictDir, "bundles.json")))["bundles"].AsObject();
			var bundles = catalogue.SelectMany(level => level.Value.AsArray().Select(x => BundlesPath + (level.Key == "" ? "" : level.Key + "/") + x));
			fileList = "files 1\n" + string.Concat(files.Select(x => string.Format("{0} 1 {1}\n", x.Key, x.Value.Length)))
				+ string.Concat(bundles.Select(x => x + " 1 0\n"));
			checksums = string.Concat(files.Select(x => string.Format("{0} {1}\n", x.Key, Convert.ToHexStringLower(MD5.HashData(x.Value)))));
			dictZip = zip();

			var serverDir = Path.Combine(dir, "server");
			lobbyFile = Path.Combine(serverDir, "lobby.json");
			JsonObject read(string name) => DataStore.read(Path.Combine(serverDir, name));
			player = read("player.json");
			clans = read("clans.json");
			players = read("players.json");
			chatRooms = read("chat_rooms.json");
			battles = read("battles.json");
			checks = read("checks.json");
			league = read("league.json");
			startTodaysWeekly();
		}

		/// <summary>
		/// The server runs the day's weekly mission: the player's weekly-day mission is today's (UTC) of missions.json's
		/// weekly-day missions, Monday first in the order of their ids, as the client picks the day's, its episodes with the
		/// enemies of their troops there.
		/// </summary>
		private void startTodaysWeekly()
		{
			const string weeklyDay = "weekly_day";
			var active = (JsonObject)player["missions"]["active"];
			var weekly = active.FirstOrDefault(x => x.Key.StartsWith(weeklyDay));
			var days = dict("missions.json")["objects"].AsObject().Select(x => x.Key).Where(x => x.StartsWith(weeklyDay)).OrderBy(x => x, StringComparer.Ordinal).ToList();
			int day = ((int)DateTime.UtcNow.DayOfWeek + 6) % 7;
			if (weekly.Value == null || day >= days.Count)
				return;
			active.Remove(weekly.Key);
			weekly.Value["id"] = days[day];
			weekly.Value["mid"] = days[day];
			foreach (var episode in weekly.Value["episodes"].AsObject())
				episode.Value["enemy"] = GameCommands.enemies((JsonArray)dict("missions.json")["objects"][days[day]]["episodes"][episode.Key]["troop"]);
			active[days[day]] = weekly.Value;
		}

		/// <summary>The served dictionary of that name, e.g. "missions.json".</summary>
		public JsonObject dict(string name)
		{
			return JsonNode.Parse(files[DictPath + "/" + name]).AsObject();
		}

		/// <summary>
		/// A server data file. A time in it may be written "now", "now+N" or "now-N" (seconds from the file's
		/// read: the stand-in's start for its data, the push for a push file, each sign-in for lobby.json), so cooldowns,
		/// offers and events keep their place against the clock; followed by " date", it is written as the clans' times are
		/// ("yyyy-MM-dd HH:mm:ss", UTC).
		/// </summary>
		public static JsonObject read(string file)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string text = Regex.Replace(File.ReadAllText(file), "\"now(?:([+-])(\\d+))?( date)?\"", m =>
			{
				long time = now + (m.Groups[2].Success ? (m.Groups[1].Value == "-" ? -1 : 1) * long.Parse(m.Groups[2].Value) : 0);
				return m.Groups[3].Success ? "\"" + DateTimeOffset.FromUnixTimeSeconds(time).ToString("yyyy-MM-dd HH:mm:ss") + "\"" : time.ToString();
			});
			return JsonNode.Parse(text).AsObject();
		}

		public static byte[] zlib(byte[] bytes)
		{
			var output = new MemoryStream();
			using (var z = new ZLibStream(output, CompressionLevel.Optimal))
				z.Write(bytes, 0, bytes.Length);
			return output.ToArray();
		}

		public static byte[] utf8(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		private void add(string serverPath, string localPath, byte[] bytes)
		{
			files[serverPath] = bytes;
			_localPaths[serverPath] = localPath;
		}

		/// <summary>dict.zip: every served file under the path the client keeps it at.</summary>
		private byte[] zip()
		{
			var output = new MemoryStream();
			using (var archive = new ZipArchive(output, ZipArchiveMode.Create, true))
			{
				foreach (var file in files)
				{
					using (var entry = archive.CreateEntry(_localPaths[file.Key]).Open())
						entry.Write(file.Value, 0, file.Value.Length);
				}
			}
			return output.ToArray();
		}
	}
}
