using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Core;
using GameGUI;
using UnityEngine;
using UnityEngine.UI;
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
            Assert.True(_start.click(_start.popupAfter(() => Assert.True(_start.push("data/push/" + pushFile + ".json")))));
        }

        /// <summary>
        /// A finished daily reward quest pops up; its tap opens the daily reward list, whose rows stand in it, where
        /// buying a reward sends daily_reward_buy with its id and the answer activates it.
        /// </summary>
        [Fact]
        public void dailyRewardPopupOpensTheListWhereABuyActivatesTheReward()
        {
            tapPopupOf("daily_reward");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/DailyRewardListWindow/daily_02/_startButton_Affordable") != null, 10));

            Assert.True(_start.click("GlobalCanvas/DailyRewardListWindow/daily_02/_startButton_Affordable"));

            var state = TheGame.ioc.getClass<IPlayerState>().state;
            Assert.True(_start.runUntil(() => state.daily_rewards["daily_02"].active, 10));
        }

        /// <summary>
        /// A PvP building's reward pops up the sites list, a row for each building with its name; a site's travel
        /// takes the player to its region, where, once the windows of the region's entry are closed, its building
        /// window opens with the building's preview: the player's own, whose claim gives its pending rewards and shows them.
        /// </summary>
        [Fact]
        public void sitesListRowTravelsToTheSiteAndOpensItsWindow()
        {
            openSitesList();
            Assert.NotNull(siteRow("Bay Fort"));
            travelToCliffFort();
            Assert.Equal("sc_region_2", TheGame.ioc.getClass<IGUIManager>().currentScreen.name);
            var gold = TheGame.ioc.getClass<IPlayerState>().state.wealth.gold;
            _start.runFrames(0.6f);
            Assert.True(_start.click(OwnBuilding + "/_buttonClaim"));
            Assert.True(_start.runUntil(() => GameObject.Find(OwnBuilding + "/_buttonClaim") == null, 10));
            Assert.Equal(gold + 100, TheGame.ioc.getClass<IPlayerState>().state.wealth.gold);
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/RewardBlender/_rewardPanel/RewardItem(Clone)/_text")?.GetComponent<TMPro.TextMeshProUGUI>().text == "100"));
            _start.runFrames(0.6f);
            Assert.True(_start.click(OwnBuilding + "/_closeButton"));
            backToRegion1();
        }

        /// <summary>
        /// A PvP building's label shows its owner's message in a bubble; the owner picks another in the building's window
        /// (the one set now not offered), which goes out with pvp_building_send_message and then shows over the label. An
        /// owned site's row in the sites list offers its claim only while a reward is pending.
        /// </summary>
        [Fact]
        public void tauntMessagePickedInTheOwnBuildingShowsOverItsLabel()
        {
            Assert.True(_start.runUntil(() => bubbleTexts("pvp_fort_region_1").Item1 != null, 30));
            Assert.Equal(("Come and take it!", "Bosun"), bubbleTexts("pvp_fort_region_1"));

            openSitesList();
            Assert.True(_start.click(siteRow("Cliff Fort").Find("_claimButton").gameObject));
            Assert.True(_start.runUntil(() => !siteRow("Cliff Fort").Find("_claimButton").gameObject.activeSelf, 10));
            travelToCliffFort();
            _start.runFrames(0.6f);
            Assert.True(_start.click(OwnBuilding + "/_messageSubWindowButton"));
            const string messages = OwnBuilding + "/TauntMessageSubWindow/_content/";
            Assert.True(_start.runUntil(() => GameObject.Find(messages + "no_mercy") != null));
            Assert.False(GameObject.Find(messages + "cliffs_are_mine").GetComponent<Button>().interactable);
            Assert.True(_start.click(messages + "no_mercy"));
            Assert.True(_start.runUntil(() => (string)_start.data.player["pvp_buildings"]["by_id"]["pvp_fort_region_2"]["building_data"]["message"] == "no_mercy"));
            _start.runFrames(0.6f);
            Assert.True(_start.click(OwnBuilding + "/_closeButton"));
            Assert.True(_start.runUntil(() => bubbleTexts("pvp_fort_region_2").Item1 == "No mercy for intruders!", 40));
            Assert.Equal("Captain", bubbleTexts("pvp_fort_region_2").Item2);
            backToRegion1();
        }

        private const string OwnBuilding = "GlobalCanvas/PVPBuildingWindow (Own)";

        /// <summary>The texts of a building label's taunt bubble while it shows (none while hidden).</summary>
        private static (string, string) bubbleTexts(string building)
        {
            var bubble = "SceneObjectLabels/" + building + "/_iconBackground/TauntMessenger/_bubble/";
            return (GameObject.Find(bubble + "_text")?.GetComponent<Text>().text, GameObject.Find(bubble + "_userName")?.GetComponent<Text>().text);
        }

        /// <summary>A PvP building's reward pushed, its popup tapped: the sites list with Cliff Fort's row.</summary>
        private void openSitesList()
        {
            tapPopupOf("pvp_building_reward");
            Assert.True(_start.runUntil(() => siteRow("Cliff Fort") != null, 10));
            _start.runFrames(0.6f);
        }

        /// <summary>
        /// Cliff Fort's travel; the user closes what the region shows on entry (a direct message, an offer) until the
        /// building's window opens.
        /// </summary>
        private void travelToCliffFort()
        {
            Assert.True(_start.click(siteRow("Cliff Fort").Find("_transportButton").gameObject));
            Assert.True(_start.runUntil(() =>
            {
                if (GameObject.Find(OwnBuilding) != null)
                    return true;
                _start.closeEntryPopup();
                return false;
            }, 30));
            Assert.True(_start.runUntil(() => GameObject.Find(OwnBuilding + "/_buildingName").GetComponent<TMPro.TextMeshProUGUI>().text == "Cliff Fort"));
        }

        /// <summary>Back to region 1 for the other jobs: the top bar's back to the map, region 1's label and enter.</summary>
        private void backToRegion1()
        {
            var guiManager = TheGame.ioc.getClass<IGUIManager>();
            _start.runFrames(0.3f);
            Assert.True(_start.click("GlobalCanvas/statsPanel/backButton"));
            Assert.True(_start.runUntil(() => guiManager.currentScreen?.name == "GlobalMapScreen" && GameObject.Find("SceneObjectLabels/region_1") != null, 20));
            _start.enterRegion("region_1");
            Assert.True(_start.runUntil(() => GameObject.Find("RegionScreen/_heroesButton") != null && guiManager.currentScreen.name == "sc_region_1"));
        }

        private static Transform siteRow(string title)
        {
            var rows = GameObject.Find("GlobalCanvas/SitesWindow/_sitesList/_content");
            return rows == null ? null : rows.transform.Cast<Transform>().FirstOrDefault(row => row.Find("_title").GetComponent<Text>().text == title);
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

        /// <summary>
        /// Job 15: the tech tree's popup opens the ship screen, whose name field (the ship's ident's name) sends a name typed on the keyboard at its
        /// done (tech_tree_change_name, read from the client's log as a user of the host reads it); the same name again
        /// sends nothing. The server's answer shows the new name.
        /// </summary>
        [Fact]
        public void shipScreenRenameSendsTheTypedName()
        {
            const string field = "TechTreeScreen/_shipInfoWindow/_newShipNameField";
            tapPopupOf("tech_tree");
            Assert.True(_start.runUntil(() => GameObject.Find(field) != null, 10));
            _start.runFrames(0.6f);
            // The ship's given name is empty: the field shows its ident's name.
            Assert.Equal("Sloop", GameObject.Find(field).GetComponent<InputField>().text);
            TextWriter console = Console.Out, log = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                foreach (var name in new[] { GameObject.Find(field).GetComponent<InputField>().text, "Sea Hawk" })
                    Assert.True(_start.click(field) && _start.type(field, name));
                _start.runFrames(1);
            }
            finally { Console.SetOut(console); }
            var sent = log.ToString().Split('\n').Where(x => x.Contains("OUT:") && x.Contains("\"name\":\"tech_tree_change_name\""));
            Assert.Equal(new[] { "Sea Hawk" }, sent.Select(x => (string)JsonNode.Parse(x.Substring(x.IndexOf("PAS JSN ") + 8))["args"]["new_name"]));
            Assert.True(_start.runUntil(() => GameObject.Find(field).GetComponent<InputField>().text == "Sea Hawk", 5));
            Assert.True(_start.click("TechTreeScreen/_shipInfoWindow/_closeButton"));
            Assert.True(_start.runUntil(() => GameObject.Find("RegionScreen/_heroesButton") != null, 10));
        }

        /// <summary>
        /// The heroes window's store start lists the boosters; buying one for gold goes to the server, whose answer
        /// brings the booster, which is opened: the booster screen shows the hero it holds (boosters.json: a common
        /// hero) on its stand, with the cards it adds. Its continue goes back to the store, where a booster above the
        /// player's premium leads to the premium store: the subscription's card offers no buy but its window, with the
        /// billing's price.
        /// </summary>
        [Fact]
        public void heroesStoreBoosterBuyShowsTheBoostersHeroOnTheBoosterScreen()
        {
            Assert.True(_start.click("RegionScreen/_heroesButton"));
            Assert.True(_start.runUntil(() => _start.click("GlobalCanvas/HeroCollectionWindow/_getNewHeroesButton"), 10));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/ShopWindow/_scrollRect/_content/booster_01/buyButtonHolder/buyButton_Affordable") != null, 10));

            Assert.True(_start.click("GlobalCanvas/ShopWindow/_scrollRect/_content/booster_01/buyButtonHolder/buyButton_Affordable"));

            Assert.True(_start.runUntil(() => GameObject.Find("BoosterScreen/_stand/stand/hero_jack") != null, 10));
            var cards = TheGame.ioc.getClass<IPlayerState>().state.heroes.by_id["hero_jack"].exp;
            Assert.Equal((cards - 1) + " +1", GameObject.Find("BoosterScreen/_heroCount").GetComponent<Text>().text);

            const string shop = "GlobalCanvas/ShopWindow/_scrollRect/_content/";
            _start.runFrames(0.6f);
            Assert.True(_start.click("BoosterScreen/_continueButton"));
            Assert.True(_start.runUntil(() => GameObject.Find(shop + "booster_02/buyButtonHolder/buyButton_NotAffordable") != null, 10));
            _start.runFrames(0.6f);
            Assert.True(_start.click(shop + "booster_02/buyButtonHolder/buyButton_NotAffordable"));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/SimpleWarningWindow/okButton") != null, 10));
            _start.runFrames(0.6f);
            Assert.True(_start.click("GlobalCanvas/SimpleWarningWindow/okButton"));
            Assert.True(_start.runUntil(() => GameObject.Find(shop + "pack_sub_weekly/subscriptionInfoButton") != null, 10));
            Assert.False(GameObject.Find(shop + "pack_sub_weekly").GetComponent<Store.ShopItem>().buyButton.gameObject.activeInHierarchy);
            _start.runFrames(0.6f);
            Assert.True(_start.click(shop + "pack_sub_weekly/subscriptionInfoButton"));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/SubscriptionWindow/_price")?.GetComponent<Text>().text == "2.99 USD", 10));
        }
    }
}
