/*
 * Registers ChatModel as the implementation the container supplies for IChatModel.
 */
using Core;

namespace Game.Chat
{
    public class ChatModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IChatModel, ChatModel>();
        }
    }
}
