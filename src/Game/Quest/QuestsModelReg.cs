/*
 * Binds IQuestsModel to QuestsModel when services are registered.
 */
using Core;

namespace Game.Quest
{
    public class QuestsModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IQuestsModel, QuestsModel>();
        }
    }
}
