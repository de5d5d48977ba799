/*
 * Registers SmartFactory<IRemoteState, RemoteStatePirates> in the given container as its
 * ISmartFactory<IRemoteState>.
 */
using Core;

namespace Server
{
    public class RemoteStateReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISmartFactory<IRemoteState>, SmartFactory<IRemoteState, RemoteStatePirates>>();
        }
    }
}
