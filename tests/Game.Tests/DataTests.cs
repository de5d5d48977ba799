/*
 * Checks player level experience: an override keyed by the level as a string replaces the formula,
 * and other levels follow the cubic rule worked out below.
 */
using System.Collections.Generic;
using Data.GameObjects;
using Data.Settings;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        [Fact]
        public void playerLevelExperienceFollowsTheCubicRuleWithOverrides()
        {
            var userExp = new PlayerExperienceSettings { @base = 100, step = 10, @override = new Dictionary<string, long> { { "2", 150 } } };

            Assert.Equal(150, GOUtils.expForPlayerLevel(userExp, 2));
            // 100 * (3 - 1) + 10 * ((27 - 21) / 6 + 1)
            Assert.Equal(220, GOUtils.expForPlayerLevel(userExp, 3));
            // 100 * 3 + 10 * ((64 - 28) / 6 + 1)
            Assert.Equal(370, GOUtils.expForPlayerLevel(userExp, 4));
        }
    }
}
