using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Core;
using Data.GameObjects;
using Game.Mission;
using GameGUI;
using GameGUI.ScreenManagement;
using GameGUI.Windows;
using GameGUI.Windows.Quests;
using Platform;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("engine loop")]
    public class RegionJobTests : IClassFixture<RegionStart>
    {
        private readonly RegionStart _region;
        private readonly GameStart _start;

        public RegionJobTests(RegionStart region)
        {
            _region = region;
            _start = region.start;
            closePopups(_start);
        }

        /// <summary>
        /// Closes the popups the region shows on entry with their buttons, as the user does (the direct message's
        /// claim and ok, the offer's close), until none has come for two seconds; any other window stays.
        /// </summary>
        internal static void closePopups(GameStart start)
        {
            for (var quiet = DateTime.Now.AddSeconds(2); DateTime.Now < quiet; start.runFrames(0.2f))
                if (start.closeEntryPopup())
                    quiet = DateTime.Now.AddSeconds(2);
        }

        private static string screen => TheGame.ioc.getClass<IScreenManager>().currentScreen?.name;

        /// <summary>
        /// Job 4: a label for each map object the region model gives (a finished main encounter hides its own);
        /// the region label opens the region info window, whose enter travels to region 2; the top bar's back
        /// button goes to the global map, whose region 1 label travels back.
        /// </summary>
        [Fact]
        public void regionShowsALabelForEachMapObjectAndTravels()
        {
            var labels = GameObject.Find("SceneObjectLabels").GetComponentsInChildren<Game.MapObjects.Labels.Label>().Select(x => x.name).ToList();
            // chest_1 is left out: the chests' job opens it.
            Assert.Empty(new[] { "enc_cove", "enc_reef", "enc_wreck", "weekly", "pvp_fort_region_1", "clan_boss_kraken", "region_2",
                "chest_3", "ship_1", "pvp_ship_region_1_1002" }.Except(labels));
            Assert.DoesNotContain("enc_fort", labels);

            travel("region_2", "sc_region_2", "enc_bay");
            Assert.Equal("region_2", SceneUtils.objectOfType<RegionPresenter>().regionId);
            _start.click("GlobalCanvas/statsPanel/backButton");
            Assert.True(_start.runUntil(() => screen == "GlobalMapScreen" && GameObject.Find("SceneObjectLabels/region_1") != null, 20));
            // Region 1's finished main encounters count in its progress.
            Assert.Equal("2/4", GameObject.Find("SceneObjectLabels/region_1/_regionProgress").GetComponent<UnityEngine.UI.Text>().text);
            travel("region_1", "sc_region_1", "enc_cove");
        }

        /// <summary>
        /// After the popups, a touch on a region label, then on the region info window's enter, until the
        /// region's screen shows the label named arrived.
        /// </summary>
        private void travel(string regionLabel, string regionMission, string arrived)
        {
            closePopups(_start);
            _start.enterRegion(regionLabel);
            Assert.True(_start.runUntil(() => screen == regionMission && GameObject.Find("SceneObjectLabels/" + arrived) != null, 20));
        }

        /// <summary>
        /// Job 5: an encounter not started yet starts on the server with mission_start, then its window shows the
        /// enemies of its episode; a chest sends mission_action open and the answer's gold reaches the player; a
        /// started encounter shows the enemies of its next episode.
        /// </summary>
        [Fact]
        public void encounterShowsItsEnemiesAndChestGivesItsReward()
        {
            _start.click("SceneObjectLabels/enc_wreck");
            Assert.True(_start.runUntil(() => SceneUtils.objectOfType<EncounterWindow>() != null, 10));
            Assert.NotNull(_start.data.player["missions"]["active"]["enc_wreck"]);
            // An enemy's info menu hides at a touch outside it.
            const string jack = "GlobalCanvas/EncounterWindow(Main)/enemiesList/_content/HeroPortrait_hero_jack";
            _start.click(jack);
            Assert.True(_start.runUntil(() => GameObject.Find(jack + "/HeroPortraitInfoMenu/_infoButton") != null, 5));
            _start.click("GlobalCanvas/EncounterWindow(Main)/_missionName");
            Assert.Null(GameObject.Find(jack + "/HeroPortraitInfoMenu"));

            var player = TheGame.ioc.getClass<IPlayerState>();
            int gold = player.state.wealth.gold;
            _start.click("SceneObjectLabels/chest_1");
            Assert.True(_start.runUntil(() => player.state.wealth.gold == gold + 30, 10));
            Assert.Contains("chest_1", ((JsonArray)_start.data.player["missions"]["active"]["daily_chest_1"]["finished_episodes"]).Select(x => (string)x));

            closePopups(_start);
            // A side encounter under way while its quest reloads shows the reload's timer.
            _start.game.push(new JsonArray(JsonNode.Parse(@"{""name"": ""user_update"", ""users"": {""1001"": {""missions"": {""active"": {""enc_reef"": {
                ""id"": ""enc_reef"", ""mid"": ""enc_reef"", ""level"": 1, ""active_episodes"": [""ep_1""], ""finished_episodes"": [],
                ""episodes"": {""ep_1"": {""enemy"": [{""id"": ""hero_diego"", ""l"": 1}], ""level"": 1}}}}}}}}")));
            tapLabel("enc_reef");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/EncounterWindow(Side)/_cooldownTimer") != null, 10));
            _start.runFrames(1);
            _start.click("GlobalCanvas/EncounterWindow(Side)/_closeButton");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/EncounterWindow(Side)") == null, 5));

            // An encounter already started fights its own next episode, not the chests' submission it also holds.
            tapLabel("enc_cove");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/EncounterWindow(Main)/enemiesList/_content/HeroPortrait_hero_diego") != null, 10));
        }

        /// <summary>
        /// A touch on a map label; one off screen (a quest's talk zooms the camera in) is first flown to, as the user
        /// taps it twice.
        /// </summary>
        private void tapLabel(string id)
        {
            var label = GameObject.Find("SceneObjectLabels/" + id).GetComponent<Game.MapObjects.Labels.Label>();
            if (!label.isInScreenRange)
            {
                _start.click("SceneObjectLabels/" + id);
                Assert.True(_start.runUntil(() => label.isInScreenRange && !TheGame.ioc.getClass<IGameEffects>().inputBlocked, 10));
            }
            _start.click("SceneObjectLabels/" + id);
        }

        /// <summary>
        /// Waits for a talk and lets its text be written out, so that a touch closes it (a touch while the text
        /// is still being written only writes it out).
        /// </summary>
        private void readTalk()
        {
            Assert.True(_start.runUntil(() => SceneUtils.objectOfType<Talk>() != null, 20));
            _start.runFrames(3);
        }

        /// <summary>
        /// Job 8: the pushed node's actions run (a talk closed by a touch and its letterbox hidden, the global map
        /// opened, a wait for a region screen), quest_node_actions_complete goes out, the next pushed node runs, the
        /// quest's completion is handled and the finished daily quest's popup opens the quests window.
        /// </summary>
        [Fact]
        public void questNodeActionsRunAndTheQuestCompletes()
        {
            _start.push("data/push/quest_node.json");
            readTalk();
            _start.click("GlobalCanvas/Talk");
            Assert.True(_start.runUntil(() => screen == "GlobalMapScreen" && GameObject.Find("SceneObjectLabels/region_1") != null, 20));
            Assert.DoesNotContain("quest_node_actions_complete", _region.answers);
            // A user taps the label twice (a tap off screen first flies the camera): a second region window opens.
            _start.click("SceneObjectLabels/region_1");
            travel("region_1", "sc_region_1", "enc_cove");
            Assert.True(_start.runUntil(() => _region.answers.Contains("quest_node_actions_complete"), 10));
            closePopups(_start);

            _start.push("data/push/quest_node_next.json");
            readTalk();
            _start.click("GlobalCanvas/Talk");
            Assert.True(_start.runUntil(() => _region.answers.Count(x => x == "quest_node_actions_complete") == 2, 10));
            // The talks' letterbox leaves with the node, so the idle moments that popups wait for come again.
            Assert.True(_start.runUntil(() => !TheGame.ioc.getClass<IGameEffects>().letterboxed, 5));

            _start.push("data/push/quest_complete.json");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/notificationQueue/NotificationQueueItem") != null, 10));
            Assert.True(TheGame.ioc.getClass<IPlayerState>().state.quests.completed.ContainsKey("quest_intro"));
            _start.click("GlobalCanvas/notificationQueue/NotificationQueueItem");
            Assert.True(_start.runUntil(() => SceneUtils.objectOfType<QuestsWindow>() != null, 10));
        }
    }

    /// <summary>The tutorial's steps, on a start of their own: a window left open by another job would hold the arrow back.</summary>
    [Collection("engine loop")]
    public class TutorialJobTests : IClassFixture<RegionStart>
    {
        private const string Target = "GlobalCanvas/statsPanel/_profileButton";

        private readonly RegionStart _region;
        private readonly GameStart _start;

        public TutorialJobTests(RegionStart region)
        {
            _region = region;
            _start = region.start;
            RegionJobTests.closePopups(_start);
        }

        /// <summary>
        /// Job 8: the tutorial node's arrow and tip stand at the top bar's profile button, which is then the only element
        /// that takes a touch (the offer icon, the region's heroes button and a map label open nothing); a touch on it opens
        /// the profile once, the node completes and its arrow and tip leave.
        /// </summary>
        [Fact]
        public void tutorialNodeLeavesOnlyItsTargetInteractive()
        {
            _start.push("data/push/quest_tutorial.json");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/Blocker_for_all_but__profileButton") != null, 10));
            Assert.NotNull(GameObject.Find(Target + "/arrow_profile"));
            Assert.Equal("Your captain's profile: tap here.", GameObject.Find("GlobalCanvas/tip_profile/_text").GetComponent<UnityEngine.UI.Text>().text);

            int sent = _region.answers.Count;
            _start.click("GlobalCanvas/statsPanel/_offersLayout/OfferIcon/offerButton");
            // The blocker on the global canvas is over the region screen's canvas and the map's labels too.
            _start.click("RegionScreen/_heroesButton");
            _start.click("SceneObjectLabels/enc_cove");
            _start.runFrames(1);
            Assert.Null(SceneUtils.objectOfType<OfferWindow>());
            _start.click(Target);
            Assert.True(_start.runUntil(() => SceneUtils.objectOfType<GameGUI.Windows.Profile.ProfileWindow>() != null, 10));
            _start.runFrames(1);
            Assert.Equal(new[] { "quest_node_actions_complete", "get_game_profile" }, _region.answers.Skip(sent));
            Assert.Null(GameObject.Find(Target + "/arrow_profile"));
            Assert.Null(GameObject.Find("GlobalCanvas/tip_profile"));
            Assert.Null(SceneUtils.objectOfType<GameGUI.Windows.HeroCollection.HeroCollectionWindow>());
        }
    }
}
