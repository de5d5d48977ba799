using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Game.Battle;
using Game.MapObjects.Labels;
using Game.Mission;
using Platform;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The program started once for the battle jobs, on the region screen of the player's mission.
    /// </summary>
    public sealed class BattleStart : IDisposable
    {
        public readonly GameStart start = new GameStart();

        public BattleStart()
        {
            Assert.True(start.runUntil(() => GameObject.Find("SceneObjectLabels/enc_cove") != null));
        }

        public void Dispose()
        {
            start.Dispose();
        }
    }

    [Collection("engine loop")]
    public class BattleJobTests : IClassFixture<BattleStart>
    {
        private readonly GameStart _start;
        /// <summary>The game time at which the last battle's end window showed.</summary>
        private float _endWindowAt;

        public BattleJobTests(BattleStart fixture)
        {
            _start = fixture.start;
        }

        /// <summary>
        /// Job 6: the encounter's label opens the preview with the enemies of the stand-in's answer; the prepare
        /// window's team change goes out as set_team, and the battle runs on the battle screen to its end window. In a
        /// watched battle whose gestures no one touches, each gesture's time runs out: battle_finish counts no gesture won.
        /// From battle_finish on, the end sequence plays once before the end window and its loop once behind it while the
        /// window is claimed and closed, each for its shot's time (not each frame): one each 5 s (the stand-in's end shot)
        /// that the test keeps the windows open.
        /// </summary>
        [Fact]
        public void encounterLabelLeadsThroughPreviewAndPrepareToTheBattleEnd()
        {
            var output = new StringWriter();
            var finish = encounter("_startBattleButton_Affordable", null, output);
            Assert.Equal(new[] { "hero_jack" }, _start.data.player["heroes"]["team"].AsArray().Select(x => (string)x));
            Assert.Equal(0, (int)finish[0]);
            var end = output.ToString().Split('\n').SkipWhile(line => !(line.Contains(" OUT: ") && line.Contains("\"battle_finish\"")));
            Assert.InRange(end.Count(line => line.Contains("Is shooter sequence")), 2, 3 + (int)((Time.time - _endWindowAt) / 5));
        }

        /// <summary>
        /// Job 6: a watched battle in which the gesture of each attack is touched while it shows lands hits: battle_finish
        /// counts the gestures won and gives the player's damage.
        /// </summary>
        [Fact]
        public void touchOnTheGestureOfAWatchedBattleLandsAHit()
        {
            var finish = encounter("_startBattleButton_Affordable", () => _start.click("GestureManagerView/GestureTap(Clone)"));
            Assert.True((int)finish[0] > 0);
            Assert.True((int)finish[2] > 0);
        }

        /// <summary>
        /// Job 6: an auto battle played to its end without the skip scores the player's hits with the battle's computed
        /// gesture results: battle_finish gives the player's damage. Its troop is four enemies of one tactic (aggressive at
        /// level 4), which battle_tactics.json gives a level. Its start took the preview's autobattle_price.
        /// </summary>
        [Fact]
        public void unskippedAutoBattleScoresThePlayersDamage()
        {
            var wealth = TheGame.ioc.getClass<IPlayerState>().state.wealth;
            int points = wealth.autobattle_points;
            Assert.True((int)encounter("_startAutoBattleButton_Affordable", null, null, new[] { "hero_diego", "hero_jack", "hero_jack", "hero_diego" })[2] > 0);
            Assert.Equal(points - 1, wealth.autobattle_points);
        }

        /// <summary>
        /// Job 6: won gestures fill the rage bar of a watched battle; a touch on the player hero's portrait does nothing
        /// until the bar is full, then plays the hero's special: its name shows on the portrait and the bar is spent.
        /// </summary>
        [Fact]
        public void touchOnAPortraitWithTheRageBarFullPlaysTheHerosSpecial()
        {
            var rage = new List<string>();
            var shown = new HashSet<string>();
            encounter("_startBattleButton_Affordable", () =>
            {
                _start.click("GestureManagerView/GestureTap(Clone)");
                string bar = GameObject.Find("BattleScreen/rageBar/_description")?.GetComponent<Text>().text;
                if (bar != null && rage.LastOrDefault() != bar)
                    rage.Add(bar);
                var portrait = UnityEngine.Object.FindObjectsOfType<GameGUI.BattlePortrait>().FirstOrDefault(x => x.name == "BattlePortrait-id_hero_jack");
                if (portrait != null && _start.click(portrait.gameObject))
                    shown.Add(portrait.portraitText.specialName.text);
            });
            Assert.Contains("100/100", rage);
            Assert.Equal("0/100", rage[rage.IndexOf("100/100") + 1]);
            Assert.Contains("Bonus damage", shown);
        }

        /// <summary>
        /// Job 6: against two enemies each attack of the player first offers its target, a target a living enemy; a touch on
        /// the second enemy's target makes the attack that follows hit that enemy, and a choice left to run out hits the
        /// first. Without a choice the attack hits the one enemy left.
        /// </summary>
        [Fact]
        public void pickedTargetTakesTheAttackThatFollows()
        {
            var picks = new List<int>();
            var hits = new List<int>();
            int? pick = null;
            float[] before = null;
            encounter("_startBattleButton_Affordable", () =>
            {
                if (BattleController.instance == null)
                    return;
                var model = (IBattleModel)typeof(BattleController).GetField("_battleModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BattleController.instance);
                var enemies = model.getHeroes().Select((hero, id) => (hero, id)).Where(x => x.hero.Side == Data.GameObjects.HeroSide.Enemy).ToArray();
                var gesture = UnityEngine.Object.FindObjectOfType<GameGUI.GestureMultiSelect>();
                if (gesture != null && gesture.isActive && pick == null)
                {
                    var ids = (List<int>)typeof(GameGUI.GestureMultiSelect).GetField("_enemiesId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gesture);
                    Assert.Equal(enemies.Count(x => x.hero.IsLive), gesture.transform.Cast<Transform>().Count(t => t.name.StartsWith("_targets") && t.gameObject.activeSelf));
                    Assert.True(ids.Count > 1);
                    // The first choice is touched on the second enemy, the next left to run out.
                    pick = picks.Count == 0 ? ids[1] : ids[0];
                    picks.Add(pick.Value);
                    if (picks.Count == 1)
                        Assert.True(_start.click("GestureManagerView/GestureMultiSelect(Clone)/_targets1"));
                }
                // The player's attacks (an enemy's own attack may cost it health too).
                var attacker = Array.Find(model.currentStep?.Heroes ?? new Data.Battle.BattleStepHero[0], x => x.Role == HeroRole.Attacker);
                foreach (int id in enemies.Where(x => before != null && attacker?.Side == Data.GameObjects.HeroSide.Player && x.hero.CurrentHealth < before[x.id]).Select(x => x.id))
                {
                    if (pick != null)
                        hits.Add(id);
                    else
                        Assert.Equal(1, enemies.Count(x => before[x.id] > 0));
                    pick = null;
                }
                before = model.getHeroes().Select(hero => hero.CurrentHealth).ToArray();
            }, null, new[] { "hero_diego", "hero_jack" });
            Assert.True(picks.Count > 1);
            Assert.Equal(picks, hits);
        }

        /// <summary>
        /// Job 6: the tactics offered on the player's turn of a watched battle; a touch on one picks it, and the attack
        /// takes it when it resolves: the log names it there, before the next turn's attack starts.
        /// </summary>
        [Fact]
        public void pickedTacticActsOnTheAttack()
        {
            var output = new StringWriter();
            var picks = new List<int>();
            encounter("_startBattleButton_Affordable", () =>
            {
                if (_start.click("BattleScreen/tacticsPlaceholderHolder/tacticsPlaceholder/Tactic1"))
                    picks.Add(output.GetStringBuilder().Length);
                _start.click("GestureManagerView/GestureTap(Clone)");
            }, output);
            Assert.NotEmpty(picks);
            foreach (int pick in picks)
            {
                string after = output.ToString().Substring(pick);
                int named = after.IndexOf("Selected tactic: aggressive"), next = after.IndexOf("Current dodge chance");
                Assert.True(named >= 0 && (next < 0 || named < next));
            }
        }

        /// <summary>
        /// The encounter from its first episode (a won battle finishes the episode, so a pushed state puts it back; troop,
        /// when given, the ids of the episode's enemies), its label, its window's fight, a team change and the prepare
        /// window's start button, then the battle to its end (touch runs while it plays); the params of its battle_finish
        /// as the program's output (into output when given) shows them.
        /// </summary>
        private JsonArray encounter(string startButton, Action touch, StringWriter output = null, string[] troop = null)
        {
            Assert.True(_start.push("data/push/encounter_cove.json"));
            if (troop != null)
                Assert.True(_start.game.push(new JsonArray(JsonNode.Parse("{\"name\": \"user_update\", \"users\": {\"1001\": {\"missions\": {\"active\": "
                    + "{\"enc_cove\": {\"episodes\": {\"ep_1\": {\"enemy\": " + new JsonArray(troop.Select(id => (JsonNode)new JsonObject { ["id"] = id, ["l"] = 1 }).ToArray()).ToJsonString()
                    + "}}}}}}}}"))));
            Assert.True(_start.runUntil(() => GameObject.Find("SceneObjectLabels/enc_cove/_encounterProgress").GetComponent<Text>().text == "(0/4)"));
            tapLabel("enc_cove");
            Func<string, bool> listed = list => (troop ?? new[] { "hero_diego" }).All(id => GameObject.Find("GlobalCanvas/" + list + "/_content/HeroPortrait_" + id) != null);
            Assert.True(_start.runUntil(() => listed("EncounterWindow(Main)/enemiesList")));
            tap("GlobalCanvas/EncounterWindow(Main)/fightButton");
            // The prepare window lists the enemies too.
            Assert.True(_start.runUntil(() => listed("BattlePrepareWindow/_enemiesList")));

            tap("GlobalCanvas/BattlePrepareWindow/_teamList/_content/HeroPortrait_hero_anne");
            tap("GlobalCanvas/BattlePrepareWindow/" + startButton);
            output = output ?? new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                fight(BattleType.MainEncounter, null, touch);
            }
            finally
            {
                Console.SetOut(console);
            }
            string sent = output.ToString().Split('\n').Last(line => line.Contains(" OUT: ") && line.Contains("\"battle_finish\""));
            return JsonNode.Parse(sent.Substring(sent.IndexOf('{')))["params"].AsArray();
        }

        /// <summary>
        /// Job 7, the weekly variant: its label opens the weekly window with the enemy of the day's mission's troop,
        /// whose attack runs a weekly battle.
        /// </summary>
        [Fact]
        public void weeklyLabelRunsAWeeklyBattle()
        {
            var day = _start.data.player["missions"]["active"].AsObject().First(x => x.Key.StartsWith("weekly_day")).Key;
            var enemy = (string)_start.data.dict("missions.json")["objects"][day]["episodes"]["ep_1"]["troop"][0]["id"];
            variant("weekly", "WeeklyWindow/_enemies/HeroPortrait_" + enemy, "WeeklyWindow/_attackButton", "_startAutoBattleButton_Affordable", BattleType.Weekly);
        }

        /// <summary>
        /// Job 7, the boss variant: the clan boss's label opens the boss window (its name holds a space, which the host's
        /// click cannot type), whose fight runs a boss battle.
        /// </summary>
        [Fact]
        public void bossLabelRunsABossBattle()
        {
            variant("clan_boss_kraken", "BossWindow (Boss)/_fightButton", "BossWindow (Boss)/_fightButton", "_startBattleButton_Affordable", BattleType.Boss);
        }

        /// <summary>
        /// Job 7, the daily ship variant: its label opens the battle window with the captain its episode names
        /// (missions.json), whose fight runs the ship's battle.
        /// </summary>
        [Fact]
        public void dailyShipLabelRunsAShipBattleAgainstTheEpisodesCaptain()
        {
            variant("ship_1", "BattleWindow (PvPShip)/ProfileView/_nickName", "BattleWindow (PvPShip)/_fightButton", "_startAutoBattleButton_Affordable",
                BattleType.PvPShip, "Redbeard");
        }

        /// <summary>
        /// Job 7, the tutorial variant: quest_tutorial's node n2, pushed, starts the battle of its mission (tutorial_battle_1, a
        /// mission of type tutorial) in the prepare window with the episode's enemy, whose start runs a tutorial battle to its
        /// end window, and the end returns to the region.
        /// </summary>
        [Fact]
        public void questNodeRunsATutorialBattle()
        {
            Assert.True(_start.push("data/push/quest_tutorial_battle.json"));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/BattlePrepareWindow/_enemiesList/_content/HeroPortrait_hero_diego") != null));
            tap("GlobalCanvas/BattlePrepareWindow/_startAutoBattleButton_Affordable");
            fight(BattleType.Tutorial);
        }

        /// <summary>
        /// A variant's start: its label, its window (shown once shown is there, showing shownText where one is given), the
        /// window's fight, then the prepare window's start button, and the battle of the type to its end.
        /// </summary>
        private void variant(string label, string shown, string fightButton, string startButton, BattleType type, string shownText = null)
        {
            tapLabel(label);
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/" + shown) != null
                && (shownText == null || GameObject.Find("GlobalCanvas/" + shown).GetComponent<Text>().text == shownText)));
            tap("GlobalCanvas/" + fightButton);
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/BattlePrepareWindow") != null));
            tap("GlobalCanvas/BattlePrepareWindow/" + startButton);
            fight(type);
        }

        /// <summary>
        /// A touch once the window has had a second to open.
        /// </summary>
        private void tap(string path)
        {
            _start.runFrames(1);
            _start.click(path);
        }

        /// <summary>
        /// Job 7, the PvP building variant: its window's fight runs a PvP building battle once the server confirms it,
        /// and its end window waits for the building's state in battle_finish.
        /// </summary>
        [Fact]
        public void pvpBuildingLabelRunsAPvPBuildingBattle()
        {
            variant("pvp_fort_region_1", "PVPBuildingWindow/_troopsList/_content/HeroPortrait_hero_jack", "PVPBuildingWindow/_buttonFight",
                "_startAutoBattleButton_Affordable", BattleType.PVPBuilding);
        }

        /// <summary>
        /// Job 7, the PvP ship variant: the label of another player's ship opens its battle window, whose fight runs a
        /// PvP ship battle; its auto start took the ship's battle_price and the auto battle's price.
        /// </summary>
        [Fact]
        public void pvpShipLabelRunsAPvPShipBattle()
        {
            var wealth = TheGame.ioc.getClass<IPlayerState>().state.wealth;
            int points = wealth.battle_points, autoPoints = wealth.autobattle_points;
            variant("pvp_ship_region_1_1002", "BattleWindow (PvPShip)/_fightButton", "BattleWindow (PvPShip)/_fightButton",
                "_startAutoBattleButton_Affordable", BattleType.PvPShip);
            Assert.Equal((points - 1, autoPoints - 1), (wealth.battle_points, wealth.autobattle_points));
        }

        /// <summary>
        /// Job 7, the tournament variant: a finished tournament's popup opens its preview, whose claim gives the rewards
        /// of the player's place (1: premium 50, not place 2's gold); pushed again and running, its info window lists the
        /// rows and attacks a rival, and the battle's end waits for the tournament's state, which battle_finish brings
        /// with the battle in the player's count.
        /// </summary>
        [Fact]
        public void tournamentAttackRunsATournamentBattle()
        {
            var wealth = TheGame.ioc.getClass<IPlayerState>().state.wealth;
            int premium = wealth.premium, gold = wealth.gold;
            Assert.True(_start.click(_start.popupAfter(() => Assert.True(_start.push("data/push/tournament_result.json")))));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/TournamentPreviewWindow/_claimButton") != null, 10));
            tap("GlobalCanvas/TournamentPreviewWindow/_claimButton");
            Assert.True(_start.runUntil(() => TheGame.ioc.getClass<IPlayerState>().state.wealth.premium == premium + 50));
            Assert.Equal(gold, TheGame.ioc.getClass<IPlayerState>().state.wealth.gold);
            tap("GlobalCanvas/TournamentPreviewWindow/_closeButton");
            Assert.True(_start.click(_start.popupAfter(() => Assert.True(_start.push("data/push/tournament_result.json")))));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/TournamentPreviewWindow") != null, 10));
            Assert.True(_start.push("data/push/tournament_start.json"));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/TournamentInfoWindow/_users/_content/_prefabs0(Clone)/_attackButton") != null));
            tap("GlobalCanvas/TournamentInfoWindow/_users/_content/_prefabs0(Clone)/_attackButton");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/BattlePrepareWindow") != null));
            tap("GlobalCanvas/BattlePrepareWindow/_startAutoBattleButton_Affordable");
            fight(BattleType.Tournament);
            // The pushed tournament (count 0), which the stand-in keeps, with this battle.
            Assert.Equal(1, (int)_start.data.player["tournaments"]["available"]["tournament_1"]["users"]["1001"]["count"]);
        }

        /// <summary>
        /// Job 7, the clan war variant: a pushed war's button opens the sea of the war; a tap there searches a rival, the
        /// pushed match sails both ships to their meeting point, and a tap then opens the prepare window of a clan war
        /// battle, whose end returns to the sea; the war's state after the fight matches the player with no rival, so the
        /// sea does not wait for that battle's start again.
        /// </summary>
        [Fact]
        public void clanWarSeaRunsAClanWarBattle()
        {
            Assert.True(_start.push("data/push/clan_war_start.json"));
            Assert.True(_start.runUntil(() => GameObject.Find("RegionPresenter/_clanWarBtn/clanWarButton") != null));
            tap("RegionPresenter/_clanWarBtn/clanWarButton");
            Assert.True(_start.runUntil(() => SceneUtils.objectOfType<GameGUI.ShipBattle>() != null));
            tap("ShipBattle");
            Assert.True(_start.push("data/push/clan_war_match.json"));
            Assert.True(_start.runUntil(() => _start.click("ShipBattle") && GameObject.Find("GlobalCanvas/BattlePrepareWindow") != null));
            tap("GlobalCanvas/BattlePrepareWindow/_startAutoBattleButton_Affordable");
            fight(BattleType.ClanWar, () => SceneUtils.objectOfType<GameGUI.ShipBattle>() != null);
            _start.runFrames(1);
            Assert.False(SceneUtils.objectOfType<ShipsBattleController>().stateAnim.GetBool("WaitForBattleStart"));
            tap("GlobalCanvas/statsPanel/backButton");
            Assert.True(_start.runUntil(() => GameObject.Find("SceneObjectLabels/enc_cove") != null));
        }

        private void tapLabel(string id)
        {
            var label = GameObject.Find("SceneObjectLabels/" + id).GetComponent<Label>();
            Assert.True(_start.runUntil(() => label.isInScreenRange));
            _start.click("SceneObjectLabels/" + id);
        }

        /// <summary>
        /// Confirms a team short of three, then waits for the battle of the type and its end window (touch runs while it
        /// plays), and closes that (claiming a win's rewards first); then waits to be back where returned says (the region by default).
        /// </summary>
        private void fight(BattleType type, Func<bool> returned = null, Action touch = null)
        {
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/SimpleWarningWindow/okButton") != null));
            tap("GlobalCanvas/SimpleWarningWindow/okButton");
            Assert.True(_start.runBattle(touch));
            _endWindowAt = Time.time;
            Assert.Equal(type, BattleController.instance.battleType);
            // A won battle's end window first claims its rewards.
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/BattleEndWindow/_claimButton") != null || GameObject.Find("GlobalCanvas/BattleEndWindow/_closeButton") != null));
            if (GameObject.Find("GlobalCanvas/BattleEndWindow/_claimButton") != null)
            {
                tap("GlobalCanvas/BattleEndWindow/_claimButton");
                // The reward's panel shows, and leaves at its animation's end.
                Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/RewardBlender") != null));
                Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/RewardBlender") == null, 5));
            }
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/BattleEndWindow/_closeButton") != null));
            tap("GlobalCanvas/BattleEndWindow/_closeButton");
            returned = returned ?? (() => SceneUtils.objectOfType<RegionPresenter>() != null && GameObject.Find("SceneObjectLabels/enc_cove") != null);
            // A level that the reward crosses shows its window first.
            Assert.True(_start.runUntil(() => returned() || GameObject.Find("GlobalCanvas/LevelUpWindow/_closeButton") != null));
            if (GameObject.Find("GlobalCanvas/LevelUpWindow/_closeButton") != null)
                tap("GlobalCanvas/LevelUpWindow/_closeButton");
            Assert.True(_start.runUntil(returned));
        }
    }
}

namespace Game.Tests
{
    [Collection("engine loop")]
    public class TestBattleSceneTests
    {
        /// <summary>
        /// Job 7, the test battle scene: the bench scene TestBattleStandalone, started on its own (as the editor plays the
        /// open scene) with the dictionaries an earlier start of the game kept and no server, opens the TestBattleScene screen; heroes
        /// picked in its lists fight on the battle screen, and the battle's end returns to the bench.
        /// </summary>
        [Fact]
        public void benchSceneRunsATestBattleAndReturns()
        {
            string kept;
            using (var game = new GameStart())
            {
                Assert.True(game.runUntil(() => UnityEngine.GameObject.Find("SceneObjectLabels/enc_cove") != null));
                kept = UnityEngine.EngineLoop.PersistentDataPath;
            }
            using (var start = new GameStart("TestBattleStandalone", kept))
            {
                // Started as the README starts it, with no server: the game's start beside it stops at its connection
                // message (a sign-in would open the player's region over the bench).
                TheGame.ioc.getClass<Core.ISettings>().serverConfigurations.configurations["local"].lobbyServer = "http://127.0.0.1:" + GameStart.freePort() + "/";
                Assert.True(start.runUntil(() => UnityEngine.GameObject.Find("TestBattleScene/fightButton") != null));
                start.runFrames(1);
                var bench = UnityEngine.Object.FindObjectOfType<TestBattleScene>();
                pick(start, bench.playerHeroes[0].heroesList, "hero_anne");
                pick(start, bench.enemyHeroes[0].heroesList, "hero_diego");

                start.click("TestBattleScene/fightButton");
                Assert.True(start.runUntil(() => BattleController.instance != null));
                Assert.Equal(BattleType.All, BattleController.instance.battleType);
                Assert.True(start.runUntil(() => UnityEngine.Object.FindObjectOfType<GameGUI.BattleScreen>() == null && UnityEngine.Object.FindObjectOfType<TestBattleScene>() != null, 120));
            }
        }

        /// <summary>
        /// A touch on the list, then on its item of the hero.
        /// </summary>
        private static void pick(GameStart start, UnityEngine.UI.Dropdown list, string hero)
        {
            Assert.True(start.click(list.gameObject));
            Assert.True(start.click(list.transform.Find("Dropdown List").Cast<UnityEngine.Transform>().First(item => item.name.EndsWith(": " + hero)).gameObject));
        }
    }
}
