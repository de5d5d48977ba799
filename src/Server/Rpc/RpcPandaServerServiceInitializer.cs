/*
 * Registers RpcPandaServer as IRpcPandaServer and a factory that creates RpcPandaServerContext
 * instances for IRpcPandaServerContext.
 */
using Core;

namespace Server.Rpc
{
    public class RpcPandaServerServiceInitializer : IServiceInitializer
    {
        public RpcPandaServerServiceInitializer()
        {
        }

        public void registerServices(IIoC ioc)
        {
            ioc.register<IRpcPandaServer, RpcPandaServer>();
            ioc.register<ISmartFactory<IRpcPandaServerContext>, SmartFactory<IRpcPandaServerContext, RpcPandaServerContext>>();
        }
    }
}
