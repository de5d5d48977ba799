using Core;
using Game.Mission;
using GameGUI;
using GameGUI.ScreenManagement;
using Platform;
using Xunit;

namespace Game.Tests
{
    [Collection("engine loop")]
    public class StartTests
    {
        /// <summary>
        /// The program as the player starts it: first scene, runner, bootstrap, lobby, sign-in,
        /// dictionaries and game server on the server stand-in, then the region screen of the
        /// player's current mission, whose presenter reads the mission from its scene's name.
        /// </summary>
        [Fact]
        public void startReachesTheRegionScreenOfTheCurrentMission()
        {
            using (var start = new GameStart())
            {
                string loaded = null;
                TheGame.ioc.getClass<IEventDispatcher>().addEventListener("mission_loaded", x => loaded = (string)x);

                Assert.True(start.runUntil(() => loaded != null));

                var presenter = SceneUtils.objectOfType<RegionPresenter>();
                Assert.Equal("sc_region_1", TheGame.ioc.getClass<IScreenManager>().currentScreen.name);
                Assert.Equal("sc_region_1", SceneUtils.objectOfType<RegionScreen>().name);
                Assert.Equal("sc_region_1", presenter.regionMissionId);
                Assert.Equal("region_1", presenter.regionId);
                Assert.Equal("sc_region_1", loaded);
            }
        }
    }
}
