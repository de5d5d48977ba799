using System;
using System.Linq;
using System.Text.Json.Nodes;
using Game;
using GameGUI;
using GameGUI.Windows.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("engine loop")]
    public class ChatHeroesProfileJobTests : IClassFixture<RegionStart>
    {
        const string Chat = "GlobalCanvas/ChatWindow/";
        const string Menu = "GlobalCanvas/HeroCollectionWindow/portraitContextMenu/";

        readonly GameStart _start;

        public ChatHeroesProfileJobTests(RegionStart region)
        {
            _start = region.start;
            Assert.True(_start.runUntil(() => TheGame.ioc.getClass<Game.Chat.IChatModel>().isAnyRooms()));
        }

        /// <summary>
        /// The chat button opens the chat on the clan room, which loads its history; two messages typed in a row on
        /// the keyboard's input field both go to the chat server.
        /// </summary>
        [Fact]
        public void chatButtonOpensClanRoomAndSendsTypedMessages()
        {
            openClanRoom();
            foreach (var text in new[] { "Ahoy mates", "Hoist the colours" })
            {
                touch(Chat + "_writeMessageBtn");
                type("GlobalCanvas/CustomKeyboard/inputField", text);
                touch("GlobalCanvas/CustomKeyboard/_sendMessageBtn");
                Assert.True(_start.runUntil(() => roomMessages("clan_501").Any(m => (string)m["message"] == text && (long)m["user_id"] == 1001)));
            }
            close(Chat + "_closeButton");
        }

        /// <summary>
        /// A donation to a clan mate's hero request gives what the request still lacks, up to the donor's cards of
        /// the hero (goal 100, count 20, own hero_diego cards 40: 40), which the donor no longer has; the player's own
        /// request then locks the request button for its cooldown.
        /// </summary>
        [Fact]
        public void donationGivesOwnCardsUpToWhatTheRequestLacksAndARequestLocksTheButton()
        {
            openClanRoom();
            touch(Chat + "_chatView/_scrollRect/_content/1 1/_donateBtn");

            Assert.True(_start.runUntil(() => (int?)_start.data.player["clan"]["requests"]["req_1"]["data"]["info"]["1001"] == 40));
            Assert.True(_start.runUntil(() => GameObject.Find(Chat + "_chatView/_scrollRect/_content/1 1/_cardsHave").GetComponent<Text>().text == "You have 0"));
            touch(Chat + "_requestBtn");
            touch("GlobalCanvas/RequestHeroWindow/_scrollRect/_content/HeroPortrait_hero_anne");
            touch("GlobalCanvas/RequestHeroWindow/_applyRequest");
            Assert.True(_start.runUntil(() => GameObject.Find(Chat + "_requestBtnLabel").GetComponent<Text>().text == "Recharging"));
            close(Chat + "_closeButton");
        }

        /// <summary>
        /// A pushed private message shows its popup; a tap opens the chat on the private room with the sender, whose
        /// tab shows the block mark once the sender is blocked (the clan room's, not muted, no mark); the leave button
        /// leaves it (leave_private_room), and the clan room is picked in its place.
        /// </summary>
        [Fact]
        public void privateMessagePopupOpensPrivateRoomToLeave()
        {
            tapPopupAfter(() => Assert.True(_start.push("data/push/private_message.json")));

            Assert.True(_start.runUntil(() => GameObject.Find(Chat + "_roomsGO/private_1001_1002")?.GetComponent<ChatToggle>().isOn == true));
            Assert.Null(GameObject.Find(Chat + "_roomsGO/clan_501/_mute"));
            touch(Chat + "_mutePlayerBtn");
            touch(Chat + "_muteSometime");
            Assert.True(_start.runUntil(() => GameObject.Find(Chat + "_roomsGO/private_1001_1002/_block") != null));
            touch(Chat + "_leaveBtn");
            touch(Chat + "_leaveContinue");
            Assert.True(_start.runUntil(() => { lock (_start.data.sync) return !_start.data.chatRooms.ContainsKey("private_1001_1002"); }));
            Assert.True(_start.runUntil(() => GameObject.Find(Chat + "_roomsGO/clan_501").GetComponent<ChatToggle>().isOn));
            close(Chat + "_closeButton");
        }

        /// <summary>
        /// The heroes start opens the collection; the upgrade in a portrait's menu, paid, sends hero_upgrade and the
        /// answer's level is applied, and the top bar's gold falls by the level's price (heroes/hero_jack.json: 150). The
        /// portrait's stamina shows its pips in their row.
        /// </summary>
        [Fact]
        public void heroesStartUpgradesHeroFromCollection()
        {
            var gold = TheGame.ioc.getClass<IPlayerState>().state.wealth.gold;
            touch("RegionScreen/_heroesButton");
            const string portrait = "GlobalCanvas/HeroCollectionWindow/_scrollRect/_content/HeroPortrait_hero_jack_upgradable";
            Assert.True(_start.runUntil(() => GameObject.Find(portrait + "/HeroPortraitStamina(Clone)/_staminaContainer/_staminaPartPrefab(Clone)") != null));
            touch(portrait);
            touch(Menu + "_upgradeButton");
            touch(Menu + "_subPanelOkButton_Affordable");

            Assert.True(_start.runUntil(() => TheGame.ioc.getClass<IPlayerState>().state.heroes.by_id["hero_jack"].l == 3));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/statsPanel/_currencyLayout").GetComponentsInChildren<CurrencyItem>()
                .Any(x => x.transform.Find("_value").GetComponent<Text>().text == (gold - 150).ToString())));
            close("GlobalCanvas/HeroCollectionWindow/_closeButton");
        }

        /// <summary>
        /// Hero info shows the hero's stat rows; its gear slot shows the item the player holds, named in the gear window; its
        /// equip sends hero_add_gear with the hero and the slot, and the answer equips it. Its ability's tooltip tells the
        /// ability; the enhance preview shows the hero's model one enhancement up (its second grade), and no fuse (the hero's
        /// gear is not all equipped); a touch outside the pay row gives back the preview buttons.
        /// </summary>
        [Fact]
        public void heroInfoGearSlotEquipsHeldItem()
        {
            touch("RegionScreen/_heroesButton");
            touch("GlobalCanvas/HeroCollectionWindow/_scrollRect/_content/HeroPortrait_hero_jack_upgradable");
            touch(Menu + "_infoButton");
            // Its stat rows in the window, each with its value.
            Assert.True(_start.runUntil(() => new[] { "BaseDamage", "BaseMaxHealth", "BaseCritChance", "BaseInitiative" }
                .All(stat => GameObject.Find("HeroInfoScreen/_window/_statPrefab(Clone)_" + stat + "/_value")?.GetComponent<Text>().text.Length > 0)));
            touch("HeroInfoScreen/_window/_buttonsFirstContainer/_enhancePreviewButton");
            Assert.True(_start.runUntil(() => GameObject.Find("HeroInfoScreen/_standPoint/hero_jack/Grade2") != null));
            Assert.DoesNotContain(GameObject.Find("HeroInfoScreen/_window").GetComponentsInChildren<Transform>(), t => t.name.StartsWith("_upgradeGear"));
            touch("HeroInfoScreen/_window/_title");
            Assert.True(_start.runUntil(() => GameObject.Find("HeroInfoScreen/_window/_buttonsFirstContainer/_enhancePreviewButton") != null
                && GameObject.Find("HeroInfoScreen/_standPoint/hero_jack/Grade2") == null, 5));
            touch("HeroInfoScreen/_window/_gearLayout/1/GearItem(Clone)");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/GearWindow/_nameText")?.GetComponent<TMPro.TextMeshProUGUI>().text.StartsWith("Sabre (") == true));
            touch("GlobalCanvas/GearWindow/_addGearButton");

            Assert.True(_start.runUntil(() => TheGame.ioc.getClass<IPlayerState>().state.heroes.by_id["hero_jack"].gear[0].equipped == 1));
            // The active ability's tooltip: its kind, and its description filled from the hero's ability (heroes/hero_jack.json).
            touch("HeroInfoScreen/_window/Ability(Clone)_Active");
            Assert.Equal(("Active ability", "Hits 1.5 times as hard for 2 turns."), (GameObject.Find("HeroInfoScreen/_window/Ability(Clone)_Active/Tooltip/_title").GetComponent<Text>().text,
                GameObject.Find("HeroInfoScreen/_window/Ability(Clone)_Active/Tooltip/_description").GetComponent<Text>().text));
            close("HeroInfoScreen/_window/_closeButton");
        }

        /// <summary>
        /// Hero info's gear slot of an item the player lacks offers its craft; the craft, paid its price in gear.json, sends
        /// gear_craft, and the crafted item is equipped in the slot.
        /// </summary>
        [Fact]
        public void heroInfoGearSlotCraftsAndEquipsMissingItem()
        {
            var gold = TheGame.ioc.getClass<IPlayerState>().state.wealth.gold;
            touch("RegionScreen/_heroesButton");
            touch("GlobalCanvas/HeroCollectionWindow/_scrollRect/_content/HeroPortrait_hero_jack_upgradable");
            touch(Menu + "_infoButton");
            touch("HeroInfoScreen/_window/_gearLayout/2/GearItem(Clone)");
            touch("GlobalCanvas/GearWindow/_craftGearButton_Affordable");

            Assert.True(_start.runUntil(() => TheGame.ioc.getClass<IPlayerState>().state.heroes.by_id["hero_jack"].gear[1].equipped == 1));
            Assert.Equal(gold - 100, TheGame.ioc.getClass<IPlayerState>().state.wealth.gold);
            close("HeroInfoScreen/_window/_closeButton");
        }

        /// <summary>
        /// A hero whose gear is all equipped offers the fuse in its portrait's menu; paid, it sends hero_fuse and
        /// the answer's gear level is applied; the hero keeps its gear (heroes_gear.json's tier 2 names no slots), so
        /// hero info offers the fuse again, to the top gear level (2), and the hero takes it; there the info offers no fuse.
        /// Her next enhancement is locked: its button's tooltip names it and the hero level it needs.
        /// </summary>
        [Fact]
        public void collectionMenuFusesFullyGearedHero()
        {
            const string info = "HeroInfoScreen/_window/";
            touch("RegionScreen/_heroesButton");
            foreach (var level in new[] { 1, 2 })
            {
                touch("GlobalCanvas/HeroCollectionWindow/_scrollRect/_content/HeroPortrait_hero_anne");
                if (level == 1)
                {
                    touch(Menu + "_upgradeGearButton");
                    touch(Menu + "_subPanelOkButton_Affordable");
                }
                else
                {
                    touch(Menu + "_infoButton");
                    touch(info + "_buttonsFirstContainer/_upgradeGearPreviewButton");
                    touch(info + "_buttonsSecondContainer/_upgradeGearPayElement_Affordable");
                }

                Assert.True(_start.runUntil(() => TheGame.ioc.getClass<IPlayerState>().state.heroes.by_id["hero_anne"].gear_level == level));
            }
            Assert.True(_start.runUntil(() => !GameObject.Find("HeroInfoScreen/_window").GetComponentsInChildren<Transform>().Any(t => t.name.StartsWith("_upgradeGear"))));
            touch(info + "_buttonsFirstContainer/_enhancePreviewButton");
            touch(info + "_buttonsSecondContainer/_enhanceLockedButton");
            Assert.True(_start.runUntil(() => GameObject.Find(info + "_buttonsSecondContainer/_enhanceLockedButton/Tooltip/_description")?.GetComponent<Text>().text
                == "Enhancement I opens at hero level 2.", 5));
            close(info + "_closeButton");
        }

        /// <summary>
        /// A hero short of stamina (hero_stamina.json) offers the skip in hero info: the first is free, the next shows
        /// the price that its weight and wait give (heroes/hero_anne.json, heroes.json's stamina) and takes it from the
        /// premium (the price falls with the wait, so by the time the stand-in takes it, it may be one less).
        /// </summary>
        [Fact]
        public void heroInfoStaminaSkipTakesThePriceItShows()
        {
            const string skip = "HeroInfoScreen/_window/_buttonsFirstContainer/_skipRecoverPayElement_Affordable";
            var state = TheGame.ioc.getClass<IPlayerState>().state;
            Assert.True(_start.push("data/push/hero_stamina.json"));
            touch("RegionScreen/_heroesButton");
            touch("GlobalCanvas/HeroCollectionWindow/_scrollRect/_content/HeroPortrait_hero_anne");
            touch(Menu + "_infoButton");
            touch(skip);
            Assert.True(_start.runUntil(() => Data.GameObjects.GOPlayerExtension.getGlobalFlag(state, Game.Quest.GlobalFlags.not_free_skip_stamina)));
            Assert.True(_start.push("data/push/hero_stamina.json"));
            Assert.True(_start.runUntil(() => GameObject.Find(skip + "/_priceText") != null));
            var price = int.Parse(GameObject.Find(skip + "/_priceText").GetComponent<Text>().text);
            var premium = state.wealth.premium;
            touch(skip);

            Assert.True(_start.runUntil(() => TheGame.ioc.getClass<IPlayerState>().state.wealth.premium < premium));
            Assert.InRange(premium - TheGame.ioc.getClass<IPlayerState>().state.wealth.premium, price - 1, price);
            close("HeroInfoScreen/_window/_closeButton");
        }

        /// <summary>
        /// The defenders start of a running tournament's info window shows the defenders; a hero added in their
        /// team change goes out with defenders_set_team and stands on the screen after the answer.
        /// </summary>
        [Fact]
        public void tournamentDefendersTeamChangeSetsDefenders()
        {
            tapPopupAfter(() => Assert.True(_start.push("data/push/tournament_result.json")));
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/TournamentPreviewWindow") != null));
            Assert.True(_start.push("data/push/tournament_start.json"));
            touch("GlobalCanvas/TournamentInfoWindow/_defendersButton");
            touch("GlobalCanvas/DefendersWindow/_prepareButton");
            touch("GlobalCanvas/BattlePrepareWindow/_scrollRect/_content/HeroPortrait_hero_anne");
            touch("GlobalCanvas/BattlePrepareWindow/_startBattleButton_Affordable");

            Assert.True(_start.runUntil(() => GameObject.Find("DefendersScreen/_standPoints1/hero_anne") != null));
            close("GlobalCanvas/DefendersWindow/_closeButton");
            Assert.True(_start.runUntil(() => GameObject.Find("RegionPresenter/_chatBtn/_chatBtn") != null));
        }

        /// <summary>
        /// The top bar's profile button shows the player's own profile, whose edit changes the name typed and the avatar
        /// picked; on the global map the back button opens the settings, and their apply sends the changed profile
        /// visibility; the profile opened again shows the new name.
        /// </summary>
        [Fact]
        public void profileButtonShowsOwnProfileAndSettingsApplyVisibility()
        {
            touch("GlobalCanvas/statsPanel/_profileButton");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/ProfileWindow/_profileName")?.GetComponent<Text>().text == "Captain"));
            Assert.Equal("Battles", GameObject.Find("GlobalCanvas/ProfileWindow/_tabPanel/Battles")?.GetComponent<TabButton>().text.text);
            touch("GlobalCanvas/ProfileWindow/_editButton");
            type("GlobalCanvas/ProfileAvatarWindow/_profileName", "Sea Dog");
            touch("GlobalCanvas/ProfileAvatarWindow/_portraits/_groupContainerPrefab(Clone)/ava_2/_button");
            touch("GlobalCanvas/ProfileAvatarWindow/_applyButton");
            Assert.True(_start.runUntil(() => (string)_start.data.player["game_profile"]["1001"]["avatar"] == "ava_2"
                && GameObject.Find("GlobalCanvas/ProfileWindow/_closeButton") != null));
            close("GlobalCanvas/ProfileWindow/_closeButton");

            var guiManager = TheGame.ioc.getClass<IGUIManager>();
            touch("GlobalCanvas/statsPanel/backButton");
            Assert.True(_start.runUntil(() => guiManager.currentScreen.name == "GlobalMapScreen"));
            _start.runFrames(0.5f);
            touch("GlobalCanvas/statsPanel/backButton");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/SettingsWindow") != null));
            var visibility = GameObject.Find("GlobalCanvas/SettingsWindow/_content").transform.Cast<Transform>()
                .First(t => t.Find("_title").GetComponent<Text>().text == "Profile visibility");
            touch(visibility.Find("_nextButton").gameObject);
            touch("GlobalCanvas/SettingsWindow/_applyButton");

            Assert.True(_start.runUntil(() => (bool?)_start.data.player["game_profile"]["1001"]["locked"] == true));
            touch("GlobalCanvas/statsPanel/_profileButton");
            Assert.True(_start.runUntil(() => GameObject.Find("GlobalCanvas/ProfileWindow/_profileName")?.GetComponent<Text>().text == "Sea Dog"));
            close("GlobalCanvas/ProfileWindow/_closeButton");
            // Back to the region screen for the other jobs: its label on the map, then the enter once the camera is there.
            _start.enterRegion("region_1");
            Assert.True(_start.runUntil(() => GameObject.Find("RegionPresenter/_chatBtn/_chatBtn") != null));
            _start.runFrames(0.5f);
        }

        void openClanRoom()
        {
            touch("RegionPresenter/_chatBtn/_chatBtn");
            touch(Chat + "_roomsGO/clan_501");
            Assert.True(_start.runUntil(() => GameObject.Find(Chat + "_chatView/_scrollRect/_content/1 0") != null));
        }

        /// <summary>
        /// A touch on the object at path once it is there and its safe time after showing (buttons and windows take no
        /// touch in their first half second) has passed.
        /// </summary>
        void touch(string path)
        {
            Assert.True(_start.runUntil(() => GameObject.Find(path) != null));
            _start.runFrames(0.6f);
            Assert.True(_start.click(path));
        }

        /// <summary>A touch on the input field, then text typed on the keyboard it opened and its done, as the host's type.</summary>
        void type(string path, string text)
        {
            touch(path);
            Assert.True(_start.type(path, text));
        }

        /// <summary>A tap on the popup that the push queues.</summary>
        void tapPopupAfter(Action push)
        {
            touch(_start.popupAfter(push));
        }

        void touch(GameObject go)
        {
            _start.runFrames(0.6f);
            Assert.True(_start.click(go));
        }

        JsonArray roomMessages(string roomId)
        {
            lock (_start.data.sync)
                return (JsonArray)_start.data.chatRooms[roomId]["message"].DeepClone();
        }

        void close(string closeButton)
        {
            var window = GameObject.Find(closeButton).transform.parent.gameObject;
            touch(closeButton);
            Assert.True(_start.runUntil(() => !window || !window.activeInHierarchy));
        }
    }
}
