/*
 * Checks the wrappers that turn game data into answers: mission episode progress, requirement
 * bounds, store products and the stages of a clan event. The clan event test replaces TheGame.ioc
 * with a container holding a fixed player state and a one-item library. It restores the previous
 * container in finally, so later tests in the engine-loop collection see the game's own. The
 * private helpers at the end supply those registrations: a factory that hands out one instance, a
 * dictionary-backed library and a player state with a fixed id.
 */
using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game;
using Game.Auxiliary;
using Game.Clan.Event;
using Game.Mission;
using Game.Requirements;
using Game.Store;
using Plugins.StoreCommon;
using Xunit;

namespace Game.Tests
{
    // It swaps the game's IoC, which the engine loop's tests use meanwhile.
    [Collection("engine loop")]
    public class ModelsTests
    {
        [Fact]
        public void missionEpisodesCountTheirProgressAndTheNextActiveOne()
        {
            var template = new GOMissionTemplate
            {
                id = "sc_region_1",
                episodes = new Dictionary<string, GOLevelObject>
                {
                    { "ep_1", new GOLevelObject { id = "ep_1", type = "battle" } },
                    { "ep_2", new GOLevelObject { id = "ep_2", type = "battle" } },
                    { "ep_3", new GOLevelObject { id = "ep_3", type = "battle" } },
                }
            };
            // ep_1 is finished, ep_2 and ep_3 are active, and only ep_2 has saved state, holding
            // level 2.
            var mission = new GOMission
            {
                id = "sc_region_1",
                active_episodes = new List<string> { "ep_3", "ep_2" },
                finished_episodes = new List<string> { "ep_1" },
                episodes = new Dictionary<string, GOLevelObjectState> { { "ep_2", new GOLevelObjectState { level = 2 } } }
            };
            var wrapper = new MissionWrapper(template, mission, false);

            Assert.Equal(3, wrapper.episodesCount);
            Assert.Equal(2, wrapper.activeEpisodesCount);
            Assert.Equal(1, wrapper.finishedEpisodesCount);
            Assert.Equal(LevelObjectWrapper.State.Finished, wrapper.getEpisodeWrapper("ep_1").state);
            // An id missing from the template gives null rather than a wrapper.
            Assert.Null(wrapper.getEpisodeWrapper("ep_9"));
            // ep_2 is chosen although ep_3 comes first in active_episodes, and its wrapper carries
            // the saved level 2.
            var next = wrapper.getNextEncounterEpisode();
            Assert.Equal("ep_2", next.id);
            Assert.Equal(LevelObjectWrapper.State.Active, next.state);
            Assert.Equal(2, next.levelObject.level);

            // With no mission data every count is zero, known episodes are Unknown and there is no
            // next episode.
            var notStarted = new MissionWrapper(template, null, false);
            Assert.Equal(0, notStarted.activeEpisodesCount);
            Assert.Equal(LevelObjectWrapper.State.Unknown, notStarted.getEpisodeWrapper("ep_1").state);
            Assert.Null(notStarted.getNextEncounterEpisode());
        }

        [Fact]
        public void requirementsAskForAValueWithinTheirBounds()
        {
            var reqs = new List<Requirement>
            {
                new Requirement { entity = Requirement.Entity.player_level, value = 5 },
                new Requirement { entity = Requirement.Entity.total_hero_weight, value = 3000, max = 5000 },
                new Requirement { entity = Requirement.Entity.episode_complete, id = "sc_region_1.ep_2" },
            };

            // The value of 5 is a lower bound that is met exactly; 4 falls short.
            Assert.True(RequirementsHelper.checkRequirement(reqs[0], 5));
            Assert.False(RequirementsHelper.checkRequirement(reqs[0], 4));
            // max is an upper bound: 5001 passes the value of 3000 but exceeds 5000.
            Assert.False(RequirementsHelper.checkRequirement(reqs[1], 5001));
            Assert.Equal(5, RequirementsHelper.level(reqs));
            // totalHeroWeight returns the value and max as a pair, and null when no requirement of
            // that kind exists; an empty list also asks for level 0.
            Assert.Equal(new[] { 3000, 5000 }, reqs.totalHeroWeight());
            Assert.Equal("sc_region_1.ep_2", RequirementsHelper.episodeComplete(reqs));
            Assert.Equal(0, RequirementsHelper.level(new List<Requirement>()));
            Assert.Null(new List<Requirement>().totalHeroWeight());
        }

        [Fact]
        public void aPackIsSoldThroughTheStoreAndABoosterForItsPrice()
        {
            var pack = new Pack
            {
                product_id = "com.game.gold_small",
                items = new RecompenseHelper { gold = 1000 },
                client = new ProductClient { category = "gold", one_time = true }
            };
            var product = new StoreProduct { productId = "com.game.gold_small", formatedPrice = "$0.99" };
            // The second argument takes a booster, the third a pack and the fifth the store
            // product that gives the price; the rest are null in both calls.
            var packWrapper = new ProductWrapper("pack_gold_small", null, pack, null, product, null, null);

            Assert.Equal("com.game.gold_small", packWrapper.productId);
            Assert.Equal("pack", packWrapper.itemType);
            Assert.Equal("pack_gold_small", packWrapper.itemIdent);
            Assert.Equal("gold", packWrapper.client.category);
            // oneTime comes from the client's one_time flag.
            Assert.True(packWrapper.oneTime);
            Assert.False(packWrapper.isSubscription);
            Assert.Equal("$0.99", packWrapper.product.formatedPrice);

            var booster = new Booster { product_id = "booster_common", price = new RecompenseHelper { premium = 50 } };
            var boosterWrapper = new ProductWrapper("booster_common", booster, null, null, default(StoreProduct), null, null);
            // productId is null for the booster although it has product_id set, and client is
            // still non-null though the booster gives none.
            Assert.Null(boosterWrapper.productId);
            Assert.Equal("booster", boosterWrapper.itemType);
            Assert.Equal(50, boosterWrapper.price.premium);
            Assert.NotNull(boosterWrapper.client);
        }

        [Fact]
        public void aClanEventsStageGoalIsTheNextRangeItsPointsHaveNotReached()
        {
            var template = new ClanEventTemplate
            {
                ident = "clan_quest_1",
                type = ClanEventType.quest,
                ranges = new List<List<object>>
                {
                    new List<object> { 0L, 0L, 0L },
                    new List<object> { 100L, 5L, 10L },
                    new List<object> { 250L, 8L, 30L },
                }
            };
            var player = new GOPlayer { clan = new GOClan { id = "clan_1", events = new Dictionary<string, GOClanEvent>() } };
            var previous = TheGame.ioc;
            try
            {
                TheGame.ioc = new IoC();
                TheGame.ioc.register<IPlayerState>(new Fixed<IPlayerState>(new TestPlayerState(player)));
                TheGame.ioc.register<ISimpleLibrary<ClanEventTemplate>>(new Fixed<ISimpleLibrary<ClanEventTemplate>>(
                    new TestLibrary<ClanEventTemplate>("clan_quest_1", template)));

                // With no event data the player is at stage 0 and aims at the next range's goal of
                // 100.
                Assert.Equal(0, new ClanEventWrapper("clan_quest_1").getStageId());
                Assert.Equal(100, new ClanEventWrapper("clan_quest_1").getStageGoal());

                // The user data is keyed by 42, the id TestPlayerState reports, so its diff of 20
                // becomes the player's value.
                player.clan.events["e1"] = new GOClanEvent
                {
                    ident = "clan_quest_1", value = 120,
                    data = new Dictionary<string, ClanEventUserData> { { "42", new ClanEventUserData { diff = 20, count = 3 } } }
                };
                var clanEvent = new ClanEventWrapper("clan_quest_1");
                // 120 points pass 100 but not 250, so the stage is 1: its reward is 10, the next
                // stage's is 30, and the additional reward 5 is that range's middle entry.
                Assert.Equal(1, clanEvent.getStageId());
                Assert.Equal(250, clanEvent.getStageGoal());
                Assert.Equal(10, clanEvent.getCurrentStageReward());
                Assert.Equal(30, clanEvent.getNextStageReward());
                Assert.Equal(20, clanEvent.getPlayerValue());
                Assert.Equal(5, clanEvent.getMyAdditionalReward());

                // 400 points pass every range, and the goal stays at the last one's 250.
                player.clan.events["e1"].value = 400;
                Assert.Equal(250, new ClanEventWrapper("clan_quest_1").getStageGoal());
            }
            finally
            {
                TheGame.ioc = previous;
            }
        }

        /// <summary>
        /// Every resolve gets the same instance, so the test and the wrappers share one player
        /// object.
        /// </summary>
        private class Fixed<T> : IClassFactory<T> where T : class
        {
            private readonly T _value;
            public Fixed(T value) { _value = value; }
            public object create() { return _value; }
        }

        private class TestLibrary<T> : ISimpleLibrary<T> where T : class
        {
            private readonly Dictionary<string, T> _items = new Dictionary<string, T>();
            public TestLibrary(string id, T item) { _items[id] = item; }
            public List<string> keys { get { return new List<string>(_items.Keys); } }
            public void update() { }
            /// <summary>
            /// An unknown id leaves item at its default, so it returns null.
            /// </summary>
            public T itemById(string id) { T item; _items.TryGetValue(id, out item); return item; }
            /// <summary>
            /// Returns the first item the predicate accepts with its key, or null with a null key.
            /// </summary>
            public T find(Predicate<T> predicate, out string key)
            {
                foreach (var pair in _items) if (predicate(pair.Value)) { key = pair.Key; return pair.Value; }
                key = null;
                return null;
            }
        }

        /// <summary>
        /// A player state that is always inited with the id 42; onInit drops its handlers, so none
        /// ever runs.
        /// </summary>
        private class TestPlayerState : IPlayerState
        {
            public TestPlayerState(GOPlayer state) { this.state = state; }
            public event Action<bool> onInit { add { } remove { } }
            public bool inited { get { return true; } }
            public long playerId { get { return 42; } }
            public string id { get { return "42"; } }
            public GOPlayer state { get; private set; }
            public Dictionary<string, object> stateRaw { get { return null; } }
            public ProfileBase profile { get { return null; } }
            public List<string> playerTeam { get { return null; } }
            public void setInit(bool value) { }
        }
    }
}
