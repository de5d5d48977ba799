/*
 * Binds IQuestController to QuestController when services are registered.
 */
using Core;

namespace Game.Quest
{
    public class QuestControllerReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IQuestController, QuestController>();
        }
    }
}
