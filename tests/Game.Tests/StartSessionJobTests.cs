using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Core;
using Data.GameObjects;
using Game;
using Server.Auxiliary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("engine loop")]
    public class StartSessionJobTests : IClassFixture<RegionStart>
    {
        private readonly RegionStart _region;
        private static GOPlayer player { get { return TheGame.ioc.getClass<IPlayerState>().state; } }

        public StartSessionJobTests(RegionStart region)
        {
            _region = region;
        }

        /// <summary>
        /// Job 1: the top bar shows the player's name, the level its experience gives, and an item a
        /// currency with the player's wealth; the start's steps went to the stat stand-in.
        /// </summary>
        [Fact]
        public void startShowsTheTopBarWithNameLevelAndCurrencies()
        {
            Assert.Equal("Captain", RegionStart.topBar("_nickName"));
            Assert.Equal(GOUtils.calculatePlayerLevel(player.exp).ToString(), RegionStart.topBar("_levelText"));
            var values = GameObject.Find("GlobalCanvas/statsPanel/_currencyLayout").GetComponentsInChildren<GameGUI.CurrencyItem>()
                .Select(x => x.transform.Find("_value").GetComponent<Text>().text).ToList();
            Assert.Equal(6, values.Count);
            Assert.Contains(player.wealth.gold.ToString(), values);
            Assert.Contains(_region.start.lobby.received, x => x.StartsWith("stat: ") && x.Contains("\"type\":\"run.step.client.application\""));
        }

        /// <summary>
        /// Job 2: a short pause sends a ping on resume, and its answer restores the connection without a restart.
        /// </summary>
        [Fact]
        public void shortPausePingsOnResume()
        {
            var client = TheGame.ioc.getClass<IClientWithUI>();
            EngineLoop.SetPaused(true);
            EngineLoop.SetPaused(false);

            Assert.True(client.pendingOperation);
            Assert.True(_region.start.runUntil(() => !client.pendingOperation, 10));
            Assert.Equal("sc_region_1", TheGame.ioc.getClass<GameGUI.ScreenManagement.IScreenManager>().currentScreen.name);
        }

        /// <summary>
        /// Job 3: a pushed state diff reaches the models and the top bar; its hero on stamina cooldown is
        /// checked with the server and recovers from the answer.
        /// </summary>
        [Fact]
        public void pushedStateShowsInTheTopBarAndTheCheckedHeroRecovers()
        {
            var push = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "push", "state.json")));
            _region.start.game.push((JsonArray)push["events"].DeepClone());

            Assert.True(_region.start.runUntil(() => RegionStart.topBar("_levelText") == "4", 10));
            Assert.Equal(6200, player.wealth.gold);
            Assert.True(_region.start.runUntil(() => player.heroes.by_id["hero_anne"].status == GOHeroStatus.available, 10));
            Assert.Equal(100, player.heroes.by_id["hero_anne"].stamina);
        }
    }
}
