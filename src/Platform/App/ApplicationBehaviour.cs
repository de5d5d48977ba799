/*
 * Turns attribute-marked static quit, suspend and resume hooks into instance events on the
 * IApplicationBehaviour object held by the IoC container.
 */
using Core;

namespace Platform.App
{
    public class ApplicationBehaviour : IApplicationBehaviour
    {
        public event System.Action onQuit;
        public event System.Action onSuspend;
        public event System.Action onResume;

        /// <summary>
        /// The instance is resolved on every call; the as cast gives null if the container holds a
        /// different implementation.
        /// </summary>
        private static ApplicationBehaviour _instance { get { return TheGame.ioc.getClass<IApplicationBehaviour>() as ApplicationBehaviour; } }

        [OnQuit]
        private static void onApplicationQuitHandler()
        {
            var instance = _instance;
            // Each event is raised only when at least one handler is attached.
            if (instance.onQuit != null)
                instance.onQuit();
        }

        [onApplicationSuspend]
        private static void onApplicationPauseHandler()
        {
            var instance = _instance;
            if (instance.onSuspend != null)
                instance.onSuspend();
        }


        [OnApplicationResume]
        private static void onApplicationResumeHandler()
        {
            var instance = _instance;
            if (instance.onResume != null)
                instance.onResume();
        }
    }
}
