using Core;
using Game;
using Platform.Storage;

namespace GameGraphics.PostEffects
{
    /// <summary>
    /// Registers the post effects' settings of the screens by screen id, a SimpleResourcesLibrary of the file shipped
    /// with the application (ImageEffects takes its "default" entry for a screen that has none).
    /// </summary>
    public class ImageEffectsSettingsReg : IServiceInitializer, IClassFactory<ISimpleResourcesLibrary<ImageEffectsSettings>>
    {
        private const string SettingsFilePath = "Settings/ImageEffectsSettings";

        private IIoC _ioc;

        public void registerServices(IIoC ioc)
        {
            _ioc = ioc;
            ioc.register<ISimpleResourcesLibrary<ImageEffectsSettings>>(this);
        }

        public object create()
        {
            return new SimpleResourcesLibrary<ImageEffectsSettings>(_ioc.getClass<ILog>(), _ioc.getClass<ISimpleResourcesStorage>(), SettingsFilePath);
        }
    }
}
