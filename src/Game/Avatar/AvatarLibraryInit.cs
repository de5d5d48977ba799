/*
 * Registers AvatarLibrary as the ISimpleLibrary<AvatarTemplate> implementation. The library only
 * passes its log, disk storage and the avatars.json file name to SimpleLibrary.
 */
using Core;
using Platform.Storage;

namespace Game.Avatar
{
    public class AvatarLibraryInit : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISimpleLibrary<AvatarTemplate>, AvatarLibrary>();
        }
    }

    public class AvatarLibrary : SimpleLibrary<AvatarTemplate>
    {
        private const string TemplatesFilePath = "avatars.json";

        public AvatarLibrary(ILog log, ISimpleDiskStorage simpleStorage)
            : base(log, simpleStorage, TemplatesFilePath)
        {
        }
    }
}
