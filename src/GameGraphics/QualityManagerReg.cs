/*
 * Registers QualityManager as the container's implementation of IQualityManager.
 */
using Core;

namespace GameGraphics
{
    public class QualityManagerReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IQualityManager, QualityManager>();
        }
    }
}
