/*
 * Binds IOfferModel to OfferModel when services are registered.
 */
using Core;

namespace Game.Offers
{
    public class OfferModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IOfferModel, OfferModel>();
        }
    }
}
