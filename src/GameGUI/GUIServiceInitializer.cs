using Core;
using GameGUI.ScreenManagement;

namespace GameGUI
{
    /// <summary>
    /// Registers the GUI services: the window manager, the screen manager over SceneMap and the GUI timer.
    /// </summary>
    public class GUIServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGUIManager, GUIManager>();
            ioc.register<IScreenManager, SceneMapper>();
            ioc.register<IGUITimer, GUITimer>();
        }
    }
}
