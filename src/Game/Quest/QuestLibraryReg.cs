/*
 * Binds IQuestLibrary to QuestLibrary when the service initializer registers services.
 */
using Core;

namespace Game.Quest
{
    public class QuestLibraryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IQuestLibrary, QuestLibrary>();
        }
    }
}
