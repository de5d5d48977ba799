/*
 * Checks that a trailing comma, text after the object and a top-level array each make parse return
 * null.
 */
using Platform;
using Xunit;

namespace Game.Tests
{
    public class JsonTests
    {
        [Fact]
        public void malformedTextGivesNull()
        {
            var parser = new JsonToDictionary();
            Assert.Null(parser.parse("{\"a\": 1,}", true));
            Assert.Null(parser.parse("{\"a\": 1} x", true));
            Assert.Null(parser.parse("[1]", true));
        }
    }
}
