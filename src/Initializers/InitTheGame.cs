/*
 * Startup routine, marked with InitOnFirstStartHomeThread, that sets up statistics, partner
 * tracking, third-party SDKs and the first screen.
 */
using UnityEngine;
using GameGUI.ScreenManagement;
using Core;
using Game.Stat;
using Thirdparty;

namespace Initializers
{
    public static class InitTheGame
    {
        [InitOnFirstStartHomeThread]
        public static void init()
        {
            var screenManager = TheGame.ioc.getClass<IScreenManager>();
            var settings = TheGame.ioc.getClass<ISettings>();
            
            var stat = TheGame.ioc.getClass<IStat>();
            // The stat project name is read from the server configuration currently selected in
            // settings.
            stat.setProject(settings.serverConfigurations.configurations[settings.serverConfigurationName].statProjectName);
            InitStatHelper.init();
            
            var appsFlyer = TheGame.ioc.getClass<IAppsFlyerPirates>();
            // PartnerHelper is initialised before the AppsFlyer service is added as a partner, and
            // that service is added before its own init runs.
            PartnerHelper.init();
            PartnerHelper.addNewPartner(appsFlyer as IPartnerSource);

            appsFlyer.init();

            FacebookInitialization.init();
            screenManager.pushScreen("bootstrap", string.Empty, null);

            FirebaseInitialization.init();
            UnityAnalyticsInitialization.init();
        }
    }
}
