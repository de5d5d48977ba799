using System;
using Core;
using GameGUI;
using GameGUI.Screens;
using Platform;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Daily rewards, the store and the notification popups, run from the region screen of one start.
    /// </summary>
    [Collection("engine loop")]
    public class StoreRewardsNotificationJobTests : IClassFixture<RegionStart>
    {
        private readonly GameStart _start;

        public StoreRewardsNotificationJobTests(RegionStart region)
        {
            _start = region.start;
        }

        /// <summary>The server's push, then a tap on the popup it queued.</summary>
        private void tapPopupOf(string pushFile)
        {
            var queue = GameObject.Find("GlobalCanvas/notificationQueue").transform;
            int shown = queue.childCount;
            Assert.True(_start.push("data/push/" + pushFile + ".json"));
            Assert.True(_start.runUntil(() => queue.childCount > shown, 10));
            Assert.True(_start.click(queue.GetChild(queue.childCount - 1).gameObject));
        }

        /// <summary>
        /// A finished daily reward quest pops up; its tap opens the daily reward list, where buying a reward
        /// sends daily_reward_buy with its id and the answer activates it.
        /// </summary>
        [Fact]
        public void dailyRewardPopupOpensTheListWhereABuyActivatesTheReward()
        {
            tapPopupOf("daily_reward");
            Assert.True(_start.runUntil(() => GameObject.Find("daily_02/_startButton_Affordable") != null, 10));

            Assert.True(_start.click("daily_02/_startButton_Affordable"));

            var state = TheGame.ioc.getClass<IPlayerState>().state;
            Assert.True(_start.runUntil(() => state.daily_rewards["daily_02"].active, 10));
        }

        /// <summary>
        /// The heroes window's store start lists the boosters; buying one for gold goes to the server, whose
        /// answer brings the booster, which is opened and shown on the booster screen.
        /// </summary>
        [Fact]
        public void heroesStoreBoosterBuyOpensTheBoosterScreen()
        {
            Assert.True(_start.click("RegionScreen/_heroesButton"));
            Assert.True(_start.runUntil(() => _start.click("GlobalCanvas/HeroCollectionWindow/_getNewHeroesButton"), 10));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/ShopWindow/_scrollRect/_content/booster_01/buyButton_Affordable") != null, 10));

            Assert.True(_start.click("GlobalCanvas/ShopWindow/_scrollRect/_content/booster_01/buyButton_Affordable"));

            Assert.True(_start.runUntil(() => SceneUtils.objectOfType<BoosterScreen>() != null, 10));
        }

        /// <summary>
        /// A tournament that the server reports finished pops up in the queue; the tap opens its preview.
        /// </summary>
        [Fact]
        public void finishedTournamentPopupOpensTheTournamentPreview()
        {
            tapPopupOf("tournament_result");

            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/TournamentPreviewWindow") != null, 10));
        }

        /// <summary>
        /// The column holds three popups: a fourth change's popup waits until the shown ones leave at their animation's
        /// end, then shows, and its tap opens its window (a finished hero task's list).
        /// </summary>
        [Fact]
        public void popupBeyondTheShownThreeShowsWhenTheyLeaveAndOpensItsWindow()
        {
            var queue = GameObject.Find("GlobalCanvas/notificationQueue").transform;
            Assert.True(_start.runUntil(() => queue.childCount == 0, 20));
            Assert.True(_start.push("data/push/clan_data.json"));
            Assert.True(_start.runUntil(() => queue.childCount == 3, 10));
            Assert.True(_start.push("data/push/hero_task.json"));

            Assert.True(_start.runUntil(() => queue.childCount == 1, 30));
            Assert.True(_start.click(queue.GetChild(0).gameObject));

            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/HeroTasksListWindow") != null, 10));
            _start.click("GlobalCanvas/HeroTasksListWindow/_closeButton");
        }
    }
}
