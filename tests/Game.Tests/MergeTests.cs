using System.Collections.Generic;
using Common;
using Data.GameObjects;
using Platform;
using Xunit;

namespace Game.Tests
{
    public class MergeTests
    {
        private static Dictionary<string, object> json(string text)
        {
            return new JsonToDictionary().parse(text.Replace('\'', '"'));
        }

        [Fact]
        public void stateDiffAddsMergesAndRemovesByKeyPrefix()
        {
            var state = json("{'wealth': {'gold': 10, 'premium': 2}, 'quests': {'current': {'q1': {'status': 2}, 'q2': {'status': 2}}}," +
                             " 'inventory': {'by_id': {'sword': 1, 'axe': 4}}, 'tags': ['a']}");
            var diff = json("{'wealth': {'gold': 15}, 'quests': {'-current': ['q1'], 'current': {'q2': {'status': 3}}, '+completed': {'q1': 'done'}}," +
                            " 'inventory': {'by_id': {'-axe': 4, '+shield': 2}}, '+tags': ['b'], '-missing': 1}");

            state.mergeDictionary(diff, MergeObject.MergeCommand.Merge);

            Assert.Equal(15, state.firstByPath("wealth.gold"));
            Assert.Equal(2, state.firstByPath("wealth.premium"));
            var current = state.firstByPath<Dictionary<string, object>>("quests.current");
            Assert.Equal(new[] { "q2" }, current.Keys);
            Assert.Equal(3, state.firstByPath("quests.current.q2.status"));
            Assert.Equal("done", state.firstByPath("quests.completed.q1"));
            Assert.Equal(new Dictionary<string, object> { { "sword", 1 }, { "shield", 2 } }, state.firstByPath<Dictionary<string, object>>("inventory.by_id"));
            Assert.Equal(new List<object> { "a", "b" }, state["tags"]);
            Assert.False(state.ContainsKey("missing"));
        }

        [Fact]
        public void stateDiffMergesIntoTypedModel()
        {
            var quests = json("{'current': {'q1': {'status': 'active', 'nodes': {'n1': {'status': 1, 'results': {'r': {'complete': 1, 'count': 2}}}}}}," +
                              " 'completed': {'q0': 'x'}}").asObject<GOPlayerQuests>();
            MergeObject.mergeObject(quests, json("{'current': {'q1': {'nodes': {'n1': {'needs_client_actions': 'talk'}}}, '+q2': {'status': 1}}, '-completed': 'q0'}"),
                MergeObject.MergeCommand.Merge);

            var node = quests.current["q1"].nodes["n1"];
            Assert.Equal(QuestStatus.active, quests.current["q1"].status);
            Assert.Equal(QuestNodeStatus.active, node.status);
            Assert.Equal("talk", node.needs_client_actions);
            Assert.True(node.results["r"].complete);
            Assert.Equal(2, node.results["r"].count);
            Assert.Equal(QuestStatus.available, quests.current["q2"].status);
            Assert.Empty(quests.completed);
        }

        [Fact]
        public void firstByPathFindsKeysWithOrWithoutPrefix()
        {
            var update = json("{'quests': {'-current': 'q1', '+completed': {'q1': 1}}, 'battle': {'7': {'autobattle_enable': true}}}");

            Assert.Equal(true, update.firstByPath("battle.7.autobattle_enable"));
            Assert.Null(update.firstByPath("quests.current"));
            Assert.Equal("q1", update.firstByPath("quests.-current"));
            Assert.Equal("q1", update.firstByPath("quests.current", true));
            Assert.Equal(1, update.firstByPath<Dictionary<string, object>>("+quests.completed", true)["q1"]);
            Assert.Null(update.firstByPath<string>("quests.+completed"));

            var found = new List<Dictionary<string, object>>();
            update.forAllByPath(found.Add, "quests.current");
            Assert.Equal("q1", Assert.Single(found)["-current"]);
            Assert.Equal(new List<string> { "quests", "quests.current", "quests.completed", "quests.completed.q1", "battle", "battle.7", "battle.7.autobattle_enable" },
                ObjectUtils.flattenDictionary(update, ""));
        }
    }
}
