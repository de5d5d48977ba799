/*
 * Binds networking interfaces to concrete classes in the IoC container: server, server time, HTTP
 * clients, and resource download and verification.
 */
using Core;
using Server;
using Server.Auxiliary;

namespace Initializers
{
    public class NetworkServices : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            // Factory interfaces are bound to a SmartFactory over a concrete type; here
            // ISmartFactory<INetworkClient> is paired with TcpClientZE.
            ioc.register<ISmartFactory<INetworkClient>, SmartFactory<INetworkClient, TcpClientZE>>();
            
            ioc.register<IServer, MultiServer>();
            ioc.register<IServerTime, PiratesServerTime>();
            ioc.register<IAsyncHttpClient, AsyncHttpClient>();

            ioc.register<IResourceDownloader, ResourceDownloader>();
            ioc.register<ISmartFactory<IBulkDownload>, SmartFactory<IBulkDownload, BulkDownload>>();
            ioc.register<ISmartFactory<IBulkDownloadTaskDownloader>, SmartFactory<IBulkDownloadTaskDownloader, BulkDownloadTaskDownloader>>();
            ioc.register<ISmartFactory<IJsonHttpClient>, SmartFactory<IJsonHttpClient, JsonHttpClient>>();
            ioc.register<IResourceVerifier, ResourceVerifier>();
        }
    }
}
