/*
 * Registers the hero task model and the level-up model in the container as the implementations of
 * their interfaces.
 */
using Core;

namespace GameGUI.Windows.HeroTask
{
    public class HeroTasksModelServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IHeroTasksModel, HeroTasksModel>();
            ioc.register<LevelUp.ILevelUpModel, LevelUp.LevelUpModel>();
        }
    }
}
