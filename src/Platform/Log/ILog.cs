/*
 * Declares the logging contract used across the game. The global using alias lets every file in
 * the project name Platform.Log.ILog simply as ILog.
 */
global using ILog = Platform.Log.ILog;

namespace Platform.Log
{
    public interface ILog
    {
        bool withoutStackTrace { get; set; }
        bool mute { get; set; }

        void shutdown();

        void Log(string tag, string message, bool forceStackTrace = false);

        void Log(string tag, string subtag, string message, bool forceStackTrace = false);

        /// <summary>
        /// The Format variants take no stack-trace flag.
        /// </summary>
        void LogFormat(string tag, string format, params object[] parameters);

        void LogError(string tag, string message, bool forceStackTrace = false);

        void LogError(string tag, string subtag, string message, bool forceStackTrace = false);

        void LogErrorFormat(string tag, string format, params object[] parameters);
    }
}
