using System.Collections.Generic;
using Platform;
using Xunit;

namespace Game.Tests
{
    public class JsonTests
    {
        [Fact]
        public void parseGivesDictionariesListsAndIntsWhereTheyFit()
        {
            var json = new JsonToDictionary().parse(
                "{\"cmd_id\": 7, \"srv_time\": 1700000000, \"big\": 4294967296, \"rate\": -1.5e1," +
                " \"name\": \"a\\\"b\\u0041\", \"ok\": true, \"none\": null, \"list\": [1, {\"x\": []}]}");

            Assert.Equal(7, (int)json["cmd_id"]);
            Assert.Equal(1700000000, (int)json["srv_time"]);
            Assert.Equal(4294967296L, (long)json["big"]);
            Assert.Equal(-15.0, (double)json["rate"]);
            Assert.Equal("a\"bA", json["name"]);
            Assert.Equal(true, json["ok"]);
            Assert.Null(json["none"]);
            var list = Assert.IsType<List<object>>(json["list"]);
            Assert.Equal(1, list[0]);
            Assert.Empty((List<object>)((Dictionary<string, object>)list[1])["x"]);
        }

        [Fact]
        public void malformedTextGivesNull()
        {
            var parser = new JsonToDictionary();
            Assert.Null(parser.parse("{\"a\": 1,}", true));
            Assert.Null(parser.parse("{\"a\": 1} x", true));
            Assert.Null(parser.parse("[1]", true));
        }

        [Fact]
        public void serializeWritesPublicFieldsAndReadsBack()
        {
            var parser = new JsonToDictionary();
            var text = parser.serialize(new Dictionary<string, object>
            {
                { "quest", new Data.GameObjects.GOPlayerQuestNode { status = Data.GameObjects.QuestNodeStatus.active, needs_client_actions = "tab\t\"q\"" } },
                { "ids", new List<int> { 1, 2 } },
                { "rate", 0.25 }
            });

            Assert.Equal("{\"quest\":{\"status\":\"active\",\"needs_client_actions\":\"tab\\t\\\"q\\\"\",\"results\":null},\"ids\":[1,2],\"rate\":0.25}", text);
            var back = parser.parse(text);
            Assert.Equal("tab\t\"q\"", ((Dictionary<string, object>)back["quest"])["needs_client_actions"]);
        }
    }
}
