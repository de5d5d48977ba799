/*
 * Base logger that turns every ILog call into one formatted string plus an error flag and hands it
 * to the single abstract internalLog a subclass implements. The text comes from the virtual
 * getMessage, which subclasses may override. The subtag overloads build a combined tag first and
 * still pass through that override.
 */
namespace Platform.Log
{
    public abstract class LogLogic : ILog
    {
        public virtual bool withoutStackTrace { get; set; }
    
        /// <summary>
        /// mute is only stored here; whether it suppresses output is up to the subclass.
        /// </summary>
        public virtual bool mute { get; set; }

        public virtual void shutdown()
        {

        }

        public void Log(string tag, string message, bool forceStackTrace = false)
        {
            internalLog(getMessage(tag, message), false, forceStackTrace);
        }

        public void Log(string tag, string subtag, string message, bool forceStackTrace = false)
        {
            internalLog(getMessage(tag, subtag, message), false, forceStackTrace);
        }

        public void LogFormat(string tag, string format, params object[] parameters)
        {
            // Format variants always pass false for forceStackTrace, and string.Format throws on a
            // malformed format string before anything is logged.
            internalLog(getMessage(tag, string.Format(format, parameters)), false, false);
        }

        public void LogError(string tag, string message, bool forceStackTrace = false)
        {
            internalLog(getMessage(tag, message), true, forceStackTrace);
        }

        public void LogError(string tag, string subtag, string message, bool forceStackTrace = false)
        {
            internalLog(getMessage(tag, subtag, message), true, forceStackTrace);
        }

        public void LogErrorFormat(string tag, string format, params object[] parameters)
        {
            internalLog(getMessage(tag, string.Format(format, parameters)), true, false);
        }

        protected virtual string getMessage(string tag, string message)
        {
            return string.Format("[{0}] {1}", tag, message);
        }

        protected abstract void internalLog(string message, bool isError, bool forceStackTrace);

        /// <summary>
        /// Joins tag and subtag with a colon, or uses the tag alone when subtag is null or empty.
        /// For example, tag "Net", subtag "Tcp" and message "up" give "[Net:Tcp] up" with the
        /// default getMessage.
        /// </summary>
        private string getMessage(string tag, string subtag, string message)
        {
            var newTag = string.Format("{0}{1}", tag, string.IsNullOrEmpty(subtag) ? string.Empty : ":" + subtag);
            return getMessage(newTag, message);
        }
    }
}
