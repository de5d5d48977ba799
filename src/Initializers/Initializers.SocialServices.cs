/*
 * Registers the Google Play Games authentication provider and the AppsFlyer service in the IoC
 * container.
 */
using Core;
using Thirdparty;
using Platform.SocialStuff;

namespace Initializers
{
    public class SocialServices : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IAuthenticationProvider,GooglePlayGameServices>();
            ioc.register<IAppsFlyerPirates, AppsFlyerPirates>();
        }
    }
}
