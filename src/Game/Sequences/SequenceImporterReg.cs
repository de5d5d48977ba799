/*
 * Binds ISequenceImporter to SequenceImporter when services are registered.
 */
using Core;

namespace Game.Sequences
{
    public class SequenceImporterReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISequenceImporter, SequenceImporter>();
        }
    }
}
