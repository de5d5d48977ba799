/*
 * Top-level game controller contract: session and user facts, region start, bundle download with
 * done and error callbacks, connection, reset, restart, shutdown, server-kind checks, a pause
 * query and quit.
 */
using System;

namespace Game
{
    public interface IGameController
    {
        string serverConfigurationName { get; }
        /// <summary>
        /// Nullable, so availability can stay unknown until it is set.
        /// </summary>
        bool? pushNotificationAvailability { get; set; }
        string userId { get; }
        string version { get; }

        int sessionNumber { get; }
        long regDate { get; }
        long nowDate { get; }
        string currentBundlesPart { get; }
        string userCountry { get; }

        int paidType { get; }
        bool subscriptionAvailable { get; }

        void startRegion(string regionMissionId);

        void downloadBundles(string bundlesPart, Action onDone, Action onError, bool showFader = true, bool removeSplashScreenAfterDownload = false);
        void showSplashScreenWithError();

        void connect();

        void reset();
        
        void restartTheGame(bool isHardReconnect, string reasone, int suspendTime = 0);
        
        void shutdown();
        bool isProdServer();
        bool isDevServer();
        bool isAutoServer();
        
        bool isGameOnPause();
        
        void quit();
    }
}
