/*
 * Registers UserIdentification as the IoC implementation of IUserIdentification.
 */
using Core;

namespace Game
{
    public class UserIdentificationServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IUserIdentification, UserIdentification>();
        }
    }
}
