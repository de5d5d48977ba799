using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Game;
using GameGUI.Windows.Clan;
using GameGUI.Windows.Clan.Ladder;
using Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The program started once for the clan jobs, the player in the clan of player.json: the commands the
    /// client sends are read from its log ("OUT: ... PAS JSN"), as a user of the host reads them.
    /// </summary>
    public sealed class ClanStart : IDisposable
    {
        public readonly GameStart start = new GameStart();
        readonly StringBuilder _log = new StringBuilder();
        readonly TextWriter _console = Console.Out;
        readonly JsonNode _clan;
        JsonNode _clanEntry;

        /// <summary>The player in the clan of player.json.</summary>
        public ClanStart() : this(null)
        {
        }

        /// <summary>
        /// change edits the player's data before the start (e.g. the player without a clan); the start's own
        /// popups (a direct message, an offer) are left out, as they wait for a touch that other jobs own.
        /// </summary>
        internal ClanStart(Action<JsonObject> change)
        {
            start.data.player.Remove("direct_messages");
            start.data.player.Remove("offers");
            change?.Invoke(start.data.player);
            _clan = start.data.player["clan"].DeepClone();
            _clanEntry = start.data.clans[(string)_clan["id"]]?.DeepClone();
            Console.SetOut(new Tee(_console, _log));
            Assert.True(start.runUntil(() => GameObject.Find("RegionScreen/_clanButton") != null && TheGame.ioc.getClass<IPlayerState>().state.clan != null));
            start.runFrames(1);
        }

        /// <summary>
        /// The server puts the player back in the start's clan (all the player held of it, which a leave takes, pushed), and
        /// the clan back in its clans, for the jobs that follow one that leaves or destroys it.
        /// </summary>
        public void rejoin()
        {
            lock (start.data.sync) start.data.clans[(string)_clan["id"]] = _clanEntry.DeepClone();
            start.game.push(new JsonArray(new JsonObject { ["name"] = "clan_update", ["users"] = new JsonObject { ["1001"] = new JsonObject { ["clan"] = _clan.DeepClone() } } }));
            Assert.True(start.runUntil(() => ClanGOHelper.isPlayerInClan, 5));
        }

        /// <summary>True once the clan window's member count reads text, within a few seconds.</summary>
        public bool members(string text)
        {
            return start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWindow/_clanInfo/memberCount")?.GetComponent<TMPro.TextMeshProUGUI>().text == text, 5);
        }

        /// <summary>The host's touch on the object at path.</summary>
        public void click(string path)
        {
            var go = GameObject.Find(path);
            Assert.True(go != null, "not found: " + path);
            click(go);
        }

        public void click(GameObject go)
        {
            start.click(go);
            // A window takes no closing touch in its first half second.
            start.runFrames(0.7f);
        }

        /// <summary>A touch on the clan window's tab, which an earlier job may have left selected (named then "…_Selected").</summary>
        public void tab(string name)
        {
            click(GameObject.Find("GlobalCanvas/ClanWindow/_tabPanel/" + name) ?? GameObject.Find("GlobalCanvas/ClanWindow/_tabPanel/" + name + "_Selected"));
        }

        /// <summary>A touch on a row, then on the item of the menu it opens.</summary>
        public void menu(string row, string item)
        {
            click(row);
            click(item + "/btn");
        }

        /// <summary>The events of the stand-in's push file, pushed as its "push FILE" does.</summary>
        public void push(string file)
        {
            Assert.True(start.push("data/push/" + file));
        }

        public void type(string path, string text)
        {
            click(path);
            Assert.True(start.type(path, text));
        }

        /// <summary>
        /// The first command of that name (with that text in it, if given) sent since the last one found, with its
        /// arguments; null after a few seconds.
        /// </summary>
        public JsonObject sent(string name, string with = "")
        {
            JsonObject found = null;
            start.runUntil(() => (found = take(name, with)) != null, 5);
            return found;
        }

        JsonObject take(string name, string with)
        {
            lock (_log)
            {
                var lines = _log.ToString().Split('\n');
                var line = lines.FirstOrDefault(x => x.Contains("PAS JSN ") && x.Contains("\"name\":\"" + name + "\"") && x.Contains(with));
                if (line == null) return null;
                _log.Clear().Append(string.Join("\n", lines.SkipWhile(x => x != line).Skip(1)));
                return JsonNode.Parse(line.Substring(line.IndexOf("PAS JSN ") + 8)).AsObject();
            }
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            start.Dispose();
        }

        sealed class Tee : TextWriter
        {
            readonly TextWriter _out;
            readonly StringBuilder _log;
            public Tee(TextWriter output, StringBuilder log) { _out = output; _log = log; }
            public override Encoding Encoding => _out.Encoding;
            public override void Write(char value) { lock (_log) _log.Append(value); _out.Write(value); }
            public override void Write(string value) { lock (_log) _log.Append(value); _out.Write(value); }
            public override void WriteLine(string value) { Write(value + "\n"); }
        }
    }

    /// <summary>
    /// Jobs 9-11 for a player in a clan, started from the region screen's clan button.
    /// </summary>
    [Collection("engine loop")]
    public class ClanJobTests : IClassFixture<ClanStart>
    {
        const string Window = "GlobalCanvas/ClanWindow";
        const string Member = Window + "/_memberView/_scrollRect/_content/_clanItemPrefab(Clone)";
        const string LadderRow = "GlobalCanvas/ClanLadderWindow/_clanView/_scrollRect/_content/_itemPrefab(Clone)";
        readonly ClanStart _clan;

        public ClanJobTests(ClanStart clan)
        {
            _clan = clan;
            if (GameObject.Find(Window) == null) _clan.click("RegionScreen/_clanButton");
        }

        /// <summary>
        /// A member is promoted (an officer's row offers a reduce), reduced and kicked; once the server makes them
        /// first assistant, made leader after the warning (only the player's own row offers a removal, its leave); that row
        /// leaves the clan after its warning, which closes the window, and the ladder then counts the clan's members
        /// without the player.
        /// </summary>
        [Fact]
        public void memberRowsChangeRanksKickAndLeave()
        {
            _clan.menu(Member + "/clickElement", Member + "/promoteRank");
            Assert.Equal("1002", (string)_clan.sent("clan_promote")["args"]["target_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Member + "/reduceRank") != null, 5));
            _clan.menu(Member + "/clickElement", Member + "/reduceRank");
            Assert.Equal("1002", (string)_clan.sent("clan_reduce")["args"]["target_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Member + "/reduceRank") == null, 5));
            _clan.menu(Member + "/clickElement", Member + "/delete");
            Assert.Equal("1002", (string)_clan.sent("clan_kick")["args"]["target_id"]);
            Assert.True(_clan.members("Members: 1"));
            _clan.push("clan_ranks.json");
            _clan.start.runFrames(0.5f);
            _clan.menu(Member + "/clickElement", Member + "/promoteRank");
            _clan.click("GlobalCanvas/SimpleWarningWindow/okButton");
            Assert.Equal("1002", (string)_clan.sent("clan_change_leader")["args"]["target_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Member).transform.parent.Cast<Transform>().Count(x => x.Find("delete").gameObject.activeSelf) == 1, 5));
            var own = GameObject.Find(Member).transform.parent.GetChild(1);
            _clan.click(own.Find("clickElement").gameObject);
            _clan.click(own.Find("delete/btn").gameObject);
            _clan.click("GlobalCanvas/SimpleWarningWindow/okButton");
            Assert.NotNull(_clan.sent("clan_leave"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Window) == null, 5));
            _clan.click("RegionScreen/_clanButton");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(LadderRow + "/clanInfo/clanName")?.GetComponent<Text>().text == "Sea Wolves"
                && GameObject.Find(LadderRow + "/clanInfo/memberCount").GetComponent<TMPro.TextMeshProUGUI>().text == "Members: 1", 5));
            _clan.click("GlobalCanvas/ClanLadderWindow/_closeButton");
            _clan.rejoin();
        }

        /// <summary>
        /// An accepted request's user joins the members; a request that arrives then is declined, and the closed
        /// requests' rows take no touch, as the sent invites' (requested) rows: none keeps its line.
        /// </summary>
        [Fact]
        public void joinRequestsAreAcceptedAndDeclined()
        {
            const string request = Window + "/_requestView/_scrollRect/_content/_requestItemPrefab(Clone)";
            _clan.click(Window + "/_tabPanel/Requests");
            _clan.menu(request + "/clickElement", request + "/accept");
            Assert.Equal("req_2", (string)_clan.sent("clan_apply_request")["args"]["request_id"]);
            Assert.True(_clan.members("Members: 3"));
            _clan.start.game.push(JsonNode.Parse("[{\"name\": \"clan_update\", \"users\": {\"1001\": {\"clan\": {\"requests\": {\"req_3\": "
                + "{\"type\": \"clan_join\", \"user_id\": 1003, \"created_at\": 1797200000, \"status\": 0}}}}}}]").AsArray());
            _clan.start.runFrames(0.5f);
            _clan.menu(request + "/clickElement", request + "/deny");
            Assert.Equal("req_3", (string)_clan.sent("clan_reject_request")["args"]["request_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find(request).transform.parent.Cast<Transform>().Count(x => x.Find("line").gameObject.activeSelf) == 0, 5));
        }

        /// <summary>A candidate is invited: the requests tab lists the sent invite as requested, a row that takes no touch.</summary>
        [Fact]
        public void candidatesAreLoadedAndInvited()
        {
            const string candidate = Window + "/_candidatesView/_scrollRect/_content/_candidateItemPrefab(Clone)";
            const string request = Window + "/_requestView/_scrollRect/_content/_requestItemPrefab(Clone)";
            Func<int> untouchable = () => GameObject.Find(request).transform.parent.Cast<Transform>().Count(x => x.gameObject.activeSelf && !x.Find("line").gameObject.activeSelf);
            _clan.tab("Requests");
            var before = untouchable();
            _clan.click(Window + "/_tabPanel/Candidates");
            Assert.NotNull(_clan.sent("clan_get_candidates"));
            _clan.menu(candidate + "/clickElement", candidate + "/invite");
            Assert.Equal("1003", (string)_clan.sent("clan_invite")["args"]["target_id"]);
            _clan.tab("Requests");
            Assert.True(_clan.start.runUntil(() => untouchable() == before + 1, 5));
        }

        [Fact]
        public void activityShowsTheClanProfileAndTheLog()
        {
            _clan.click(Window + "/_tabPanel/Activity");
            Assert.Equal("501", (string)_clan.sent("clan_get_profile")["args"]["clan_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Window + "/_clanActivity/_chart/_part(Clone)") != null, 5));
            _clan.click(Window + "/_clanActivity/_clanLogBtnHolder/_clanLogBtn");
            Assert.NotNull(GameObject.Find("GlobalCanvas/ClanLogWindow/_logs/_content/_prefabs0(Clone)"));
            // The event log's row of the clan's won war names the rival clan.
            Assert.Equal("Black Sails", GameObject.Find("GlobalCanvas/ClanLogWindow/_logs/_content/_prefabs0(Clone)/eventName").GetComponent<Text>().text);
            _clan.click("GlobalCanvas/ClanLogWindow/_closeButton");
        }

        [Fact]
        public void pushedFinishedWarShowsItsEndAndStats()
        {
            _clan.click(Window + "/_closeButton");
            _clan.push("clan_war_end.json");
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWarEndWindow") != null, 10));
            Assert.Equal("Black Sails", GameObject.Find("GlobalCanvas/ClanWarEndWindow/_battlePanel/_foeClan/clanName").GetComponent<Text>().text);
            _clan.click("GlobalCanvas/ClanWarEndWindow/_showStatButton");
            Assert.Equal("Sea Wolves", GameObject.Find("GlobalCanvas/ClanWarStatWindow/_battlePanel/_friendClan/clanName").GetComponent<Text>().text);
            _clan.click("GlobalCanvas/ClanWarStatWindow/_closeButton");
        }

        /// <summary>
        /// The clan's popups from the pushed clan data: a join request (which a tap routes nowhere), the boss
        /// list and the treasury; then the boss list's row of the running boss starts its battle: the preview of the
        /// clan's run, then the boss battle, whose end returns to the region.
        /// </summary>
        [Fact]
        public void clanPopupsOpenTheBossListAndTheTreasuryWhoseSalaryIsClaimedAndSharesEdited()
        {
            _clan.click(Window + "/_closeButton");
            var queue = GameObject.Find("GlobalCanvas/notificationQueue").transform;
            _clan.push("clan_data.json");
            Assert.True(_clan.start.runUntil(() => queue.childCount == 3, 5));
            var popups = queue.Cast<Transform>().Select(x => x.gameObject).ToList();
            _clan.click(popups[1]);
            Assert.NotNull(GameObject.Find("GlobalCanvas/BossListWindow"));
            _clan.click(popups[2]);
            _clan.click("GlobalCanvas/StashDataView/claim");
            Assert.NotNull(_clan.sent("clan_stash_claim_salary"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/StashDataView/claim") == null, 5));
            _clan.click("GlobalCanvas/StashDataView/manage");
            _clan.click("GlobalCanvas/ManageStashView/apply");
            Assert.Equal(0.4, (double)_clan.sent("clan_stash_edit_settings")["args"]["clan_leader"], 3);
            _clan.click("GlobalCanvas/StashDataView/_closeButton");
            _clan.click("GlobalCanvas/BossListWindow/_availableBossListHolder/_availableBossList/_content/_prefabs0(Clone)/_fightButton");
            var preview = _clan.sent("battle_preview");
            Assert.Equal(("clan_event", "ev_1"), ((string)preview["type"], (string)preview["params"]["event_id"]));
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/BattlePrepareWindow/_bossName")?.GetComponent<Text>().text == "The Kraken", 5));
            _clan.click("GlobalCanvas/BattlePrepareWindow/_startBattleButton_Affordable");
            _clan.click("GlobalCanvas/SimpleWarningWindow/okButton");
            Assert.Equal("clan_event_1", (string)_clan.sent("battle_start")["battle_id"]);
            // Each gesture touched, the boss's stage is beaten: the end window shows the answer's reward, the next stage's
            // clan points (clan_boss_kraken.json's ranges: 50), and the boss's window then the run's points, 40 and the stage's 100.
            _clan.start.runBattle(() => _clan.start.click("GestureManagerView/GestureTap(Clone)"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/BattleEndWindow/_rewardPanel/RewardItem(Clone)/_text")?.GetComponent<TMPro.TextMeshProUGUI>().text == "50", 5));
            _clan.start.runFrames(1);
            _clan.click("GlobalCanvas/BattleEndWindow/_closeButton");
            Assert.True(_clan.start.runUntil(() => GameObject.Find("RegionScreen/_clanButton") != null));
            const string boss = "GlobalCanvas/BossWindow (Boss)";
            _clan.click("SceneObjectLabels/clan_boss_kraken");
            if (!_clan.start.runUntil(() => GameObject.Find(boss) != null, 3)) _clan.click("SceneObjectLabels/clan_boss_kraken");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(boss + "/_progressText")?.GetComponent<Text>().text == "140 of 100 points", 5));
            _clan.click(boss + "/_closeButton");
        }

        /// <summary>
        /// The edited country shows in the clan's activity tab, which the clan's profile gives; the destroyed clan is gone
        /// from the ladder that opens then.
        /// </summary>
        [Fact]
        public void settingsEditAndDestroyTheClan()
        {
            _clan.click(Window + "/_clanSettingsBtnHolder/_clanSettingsBtn");
            _clan.type("GlobalCanvas/ClanCreateWindow/_powerInput", "250");
            var flags = GameObject.Find("GlobalCanvas/ClanCreateWindow/_countryFlags").transform.Cast<Transform>().Where(x => x.gameObject.activeSelf);
            _clan.click(flags.ElementAt(2).Find("button").gameObject);
            _clan.click("GlobalCanvas/ClanCreateWindow/_editButton");
            var args = _clan.sent("clan_edit_settings")["args"];
            Assert.Equal((250, "DE"), ((int)args["min_power"], (string)args["region"]));
            _clan.tab("Activity");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Window + "/_clanActivity/_flagDesc")?.GetComponent<TMPro.TextMeshProUGUI>().text == "Germany", 5));
            _clan.click(Window + "/_clanSettingsBtnHolder/_clanSettingsBtn");
            _clan.click("GlobalCanvas/ClanCreateWindow/_deleteButton");
            _clan.click("GlobalCanvas/SimpleWarningWindow/okButton");
            Assert.NotNull(_clan.sent("clan_destroy"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Window) == null, 5));
            _clan.click("RegionScreen/_clanButton");
            Assert.NotNull(_clan.sent("clan_search"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanLadderWindow/_clanView/_scrollRect/_content/_itemPrefab(Clone)/clanInfo/clanName")?.GetComponent<Text>().text == "Black Sails", 5));
            Assert.DoesNotContain(GameObject.Find("GlobalCanvas/ClanLadderWindow/_clanView/_scrollRect/_content").GetComponentsInChildren<Text>(), x => x.text == "Sea Wolves");
            _clan.click("GlobalCanvas/ClanLadderWindow/_closeButton");
            _clan.rejoin();
        }
    }

    /// <summary>
    /// Job 11's popups that the clan window has no start for, on a start whose clan data raises none of its own (no join
    /// request, salary or running boss): the clan shop, the clan quest, and the league where a war is started.
    /// </summary>
    [Collection("engine loop")]
    public class ClanPopupJobTests : IClassFixture<ClanPopupJobTests.Start>
    {
        readonly Start _start;
        readonly ClanStart _clan;

        public sealed class Start : IDisposable
        {
            public readonly ClanStart clan = new ClanStart(player =>
            {
                var clan = player["clan"].AsObject();
                clan["requests"].AsObject().Remove("req_2");
                clan["stash"]["salary"] = new JsonArray();
                clan["events"] = new JsonObject();
            });
            public bool clanData;
            public void Dispose() { clan.Dispose(); }
        }

        public ClanPopupJobTests(Start start)
        {
            _start = start;
            _clan = start.clan;
        }

        /// <summary>The popup that the push FILE adds to the queue, after the clan data that lets the clan's changes pop up.</summary>
        GameObject popup(string file)
        {
            if (!_start.clanData) _clan.push("clan_data.json");
            _start.clanData = true;
            return _clan.start.popupAfter(() => _clan.push(file), 5);
        }

        [Fact]
        public void shopPopupListsTheClanStoreWhoseItemIsBought()
        {
            const string item = "GlobalCanvas/ShopWindow/_scrollRect/_content/1";
            _clan.click(popup("clan_store.json"));
            Assert.Equal("Gear bag", GameObject.Find(item + "/_nameText").GetComponent<TMPro.TextMeshProUGUI>().text);
            // The first item, a hero's cards, is named by the hero.
            Assert.Equal("Jack", GameObject.Find("GlobalCanvas/ShopWindow/_scrollRect/_content/0/_nameText").GetComponent<TMPro.TextMeshProUGUI>().text);
            _clan.click(item + "/buyButtonHolder/buyButton_Affordable");
            Assert.Equal(1, (int)_clan.sent("clan_store_buy")["args"]["product_idx"]);
        }

        [Fact]
        public void questPopupShowsTheFinishedClanQuestWhoseRewardIsClaimed()
        {
            const string quest = "GlobalCanvas/ClanQuestWindow";
            _clan.click(popup("clan_quest.json"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find(quest + "/_title")?.GetComponent<TMPro.TextMeshProUGUI>().text == "High Tides", 5));
            _clan.click(quest + "/_claimButton");
            Assert.Equal("quest", (string)_clan.sent("clan_event_claim_rewards")["args"]["event_ident"]);
            _clan.click(quest + "/_closeButton");
        }

        /// <summary>
        /// A requested war pops up and opens the league, where the rival's row starts a war with the preparation time
        /// of the start window; the war that the server then pushes puts the clan at war.
        /// </summary>
        [Fact]
        public void warPopupOpensTheLeagueWhereARivalIsAttackedAndThePushedWarStarts()
        {
            _clan.click(popup("clan_war_request.json"));
            Transform rival = null;
            Assert.True(_clan.start.runUntil(() => (rival = GameObject.Find("GlobalCanvas/LeagueWindow/_ladder")?.transform.Cast<Transform>()
                .Where(x => x.name == "_itemPrefab(Clone)" && x.gameObject.activeSelf).ElementAtOrDefault(1)) != null, 5));
            // The rival's row shows its rating, league.json's score.
            Assert.Equal("80", rival.Find("clanRaiting").GetComponent<Text>().text);
            _clan.click(rival.Find("clanWarAttackButton").gameObject);
            _clan.click("GlobalCanvas/ClanWarStartWindow/attackButton_Affordable");
            var args = _clan.sent("clan_init_war")["args"];
            Assert.Equal((502, 2100), ((int)args["clan_id"], (int)args["time"]));
            // The rival, now at war with the clan, is no longer offered an attack.
            Assert.True(_clan.start.runUntil(() => !rival.Find("clanWarAttackButton").gameObject.activeSelf, 5));
            Assert.Equal("At war", rival.Find("clanWarText").GetComponent<Text>().text);
            _clan.click("GlobalCanvas/LeagueWindow/_closeButton");
            _clan.push("clan_war_start.json");
            Assert.True(_clan.start.runUntil(() => TheGame.ioc.getClass<Game.Clan.ClanWar.IClanWarModel>().isClanInWar, 5));
        }
    }

    /// <summary>
    /// Job 10 for a player without a clan: the ladder with its search and join, another clan's lobby,
    /// invites, and a new clan from the fields typed into the create window.
    /// </summary>
    [Collection("engine loop")]
    public class ClanWithoutClanJobTests : IClassFixture<ClanWithoutClanJobTests.Start>
    {
        const string Ladder = "GlobalCanvas/ClanLadderWindow";
        const string Row = Ladder + "/_clanView/_scrollRect/_content/_itemPrefab(Clone)";
        readonly ClanStart _clan;

        public sealed class Start : IDisposable
        {
            public readonly ClanStart clan = new ClanStart(player => player["clan"] = new JsonObject {
                ["id"] = "", ["members"] = new JsonObject(), ["requests"] = new JsonObject(), ["invites"] = new JsonObject {
                    ["502"] = new JsonObject { ["status"] = -1 } },
                ["join_request_history"] = new JsonObject(), ["invites_log"] = new JsonArray(), ["candidates"] = new JsonArray() });
            public void Dispose() { clan.Dispose(); }
        }

        public ClanWithoutClanJobTests(Start start)
        {
            _clan = start.clan;
        }

        [Fact]
        public void ladderSearchesClansByNameAndJoins()
        {
            _clan.click("RegionScreen/_clanButton");
            Assert.NotNull(_clan.sent("clan_search"));
            _clan.type(Ladder + "/_clanNameInput", "Black");
            // The keyboard's done searches the typed name; the advanced search sends it again.
            Assert.NotNull(_clan.sent("clan_search", "\"name\":\"Black\""));
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Row + "/clanInfo/clanName")?.GetComponent<Text>().text == "Black Sails"
                && GameObject.Find(Row).transform.parent.Cast<Transform>().Count(row => row.gameObject.activeSelf) == 1, 5));
            _clan.click(Ladder + "/advancedSearchButton");
            Assert.NotNull(_clan.sent("clan_search", "\"name\":\"Black\""));
            _clan.click("GlobalCanvas/ClanSearchWindow/searchApplyButton");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Row + "/clanInfo/clanName")?.GetComponent<Text>().text == "Black Sails", 5));
            _clan.click(Row + "/itemButton");
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWindow/_clanInfo/clanName")?.GetComponent<Text>().text == "Black Sails", 5));
            // Its activity tab shows its profile's country, without the log that only the player's own clan offers.
            _clan.click("GlobalCanvas/ClanWindow/_tabPanel/Activity");
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWindow/_clanActivity/_flagDesc")?.GetComponent<TMPro.TextMeshProUGUI>().text == "World", 5));
            Assert.Null(GameObject.Find("GlobalCanvas/ClanWindow/_clanActivity/_clanLogBtnHolder"));
            _clan.click("GlobalCanvas/ClanWindow/_closeButton");
            _clan.click(Row + "/joinButton");
            Assert.Equal("502", (string)_clan.sent("clan_join")["args"]["clan_id"]);
            // The player joins: the ladder gives way to the player's clan, the player among its members.
            Assert.True(_clan.members("Members: 2"));
            Assert.Null(GameObject.Find(Ladder));
            _clan.click("GlobalCanvas/ClanWindow/_closeButton");
            _clan.push("clan_left.json");
            Assert.True(_clan.start.runUntil(() => !ClanGOHelper.isPlayerInClan, 5));
            // The advanced search's country (the flags' 3rd after all, Germany: no clan), then its members from 2 (Sea Wolves).
            _clan.click("RegionScreen/_clanButton");
            Action<int, string> search = (flag, members) => {
                _clan.click(Ladder + "/advancedSearchButton");
                _clan.click(GameObject.Find("GlobalCanvas/ClanSearchWindow/clanFlags").transform.Cast<Transform>().Where(x => x.gameObject.activeSelf).ElementAt(flag).Find("button").gameObject);
                _clan.type("GlobalCanvas/ClanSearchWindow/_memberInput", members);
                _clan.click("GlobalCanvas/ClanSearchWindow/searchApplyButton");
            };
            search(3, "0");
            Assert.NotNull(_clan.sent("clan_search", "\"region\":\"DE\""));
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Ladder + "/emptyLabel") != null && GameObject.Find(Row) == null, 5));
            search(0, "2");
            Assert.NotNull(_clan.sent("clan_search", "\"size\":2"));
            Assert.True(_clan.start.runUntil(() => GameObject.Find(Row + "/clanInfo/clanName")?.GetComponent<Text>().text == "Sea Wolves"
                && GameObject.Find(Row).transform.parent.Cast<Transform>().Count(row => row.gameObject.activeSelf) == 1, 5));
            _clan.click(Ladder + "/_closeButton");
        }

        /// <summary>
        /// A name with a word of the packed word list (job 18) is refused with a message before anything is sent; a
        /// new clan goes out with the fields typed into the create window.
        /// </summary>
        [Fact]
        public void createSendsTheTypedFields()
        {
            const string create = "GlobalCanvas/ClanCreateWindow";
            _clan.click("RegionScreen/_clanCreateButton");
            _clan.type(create + "/_clanNameInput", "Damn Pirates");
            _clan.click(create + "/_createButton_Affordable");
            Assert.Null(_clan.sent("clan_create"));
            Assert.NotNull(GameObject.Find("GlobalCanvas/MessageBoxWindow"));
            _clan.click("GlobalCanvas/MessageBoxWindow/okButton");

            _clan.click("RegionScreen/_clanCreateButton");
            _clan.type(create + "/_clanNameInput", "Iron Tide");
            _clan.click(create + "/_accessToggle/Private");
            _clan.type(create + "/_ratingInput", "900");
            _clan.click(create + "/_createButton_Affordable");
            var args = _clan.sent("clan_create")["args"];
            Assert.Equal(("Iron Tide", "tprivate", 900), ((string)args["name"], (string)args["type"], (int)args["min_rating"]));
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWindow/_clanInfo/clanName")?.GetComponent<Text>().text == "Iron Tide", 5));
            // The price (clans.json's create_price, 100 premium) is taken: the top bar's premium, 100, reads 0.
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/statsPanel/_currencyLayout").GetComponentsInChildren<GameGUI.CurrencyItem>()
                .Select(x => x.transform.Find("_value").GetComponent<Text>().text).Contains("0"), 5));
            // The new clan's candidate invited: its requests tab lists the sent invite alone.
            const string candidate = "GlobalCanvas/ClanWindow/_candidatesView/_scrollRect/_content/_candidateItemPrefab(Clone)";
            const string request = "GlobalCanvas/ClanWindow/_requestView/_scrollRect/_content/_requestItemPrefab(Clone)";
            _clan.click("GlobalCanvas/ClanWindow/_tabPanel/Candidates");
            _clan.menu(candidate + "/clickElement", candidate + "/invite");
            Assert.Equal("1003", (string)_clan.sent("clan_invite")["args"]["target_id"]);
            _clan.click("GlobalCanvas/ClanWindow/_tabPanel/Requests");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(request)?.transform.parent.Cast<Transform>().Count(x => x.gameObject.activeSelf) == 1, 5));
            // The new clan's activity tab: its profile, with no activity yet.
            _clan.click("GlobalCanvas/ClanWindow/_tabPanel/Activity");
            Assert.Equal("503", (string)_clan.sent("clan_get_profile")["args"]["clan_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWindow/_clanActivity/_chart/_part(Clone)") != null, 5));
            _clan.click("GlobalCanvas/ClanWindow/_closeButton");
            // The server takes the player out of the new clan again, for the other jobs of this start.
            _clan.push("clan_left.json");
            Assert.True(_clan.start.runUntil(() => !ClanGOHelper.isPlayerInClan, 5));
        }

        [Fact]
        public void invitesAreListedAndAnswered()
        {
            const string invite = "GlobalCanvas/ClanInvitesWindow/_scrollRect/_content/_clanItemPrefab(Clone)";
            _clan.click("RegionScreen/_clanInvitesButton");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(invite) != null, 5));
            _clan.menu(invite + "/itemButton", invite + "/deny");
            Assert.Equal("502", (string)_clan.sent("clan_invite_reject")["args"]["clan_id"]);
            _clan.click("GlobalCanvas/ClanInvitesWindow/_closeButton");
            // The declined invite is gone when the window opens again; a new one is accepted, and the player's clan shows.
            _clan.click("RegionScreen/_clanInvitesButton");
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanInvitesWindow/_emptyInvites") != null, 5));
            Assert.Null(GameObject.Find(invite));
            _clan.push("clan_invites.json");
            Assert.True(_clan.start.runUntil(() => GameObject.Find(invite) != null, 5));
            _clan.menu(invite + "/itemButton", invite + "/access");
            Assert.Equal("502", (string)_clan.sent("clan_invite_apply")["args"]["clan_id"]);
            Assert.True(_clan.start.runUntil(() => GameObject.Find("GlobalCanvas/ClanWindow/_clanInfo/clanName")?.GetComponent<Text>().text == "Black Sails", 5));
            _clan.click("GlobalCanvas/ClanWindow/_closeButton");
        }
    }
}
