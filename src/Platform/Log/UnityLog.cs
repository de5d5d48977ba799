/*
 * Writes log lines to the Unity console as errors or plain messages, each prefixed with the local
 * time.
 */
using System;

namespace Platform.Log
{
    public class UnityLog : LogLogic
    {
        public UnityLog() : base()
        {

        }

        public override bool mute
        {
            get
            {
                return base.mute;
            }
            set
            {
                // Setting mute also switches Unity's own logger, so Debug output from other code
                // is silenced as well.
                base.mute = value;

                UnityEngine.Debug.logger.logEnabled = !value;
            }
        }

        protected override void internalLog(string message, bool isError, bool forceStackTrace)
        {
            if (mute) return;

            var time = DateTime.Now.ToString("HH:mm:ss");
            // The error marker goes between time and message, and a null argument formats as
            // empty, giving for example "14:05:09: [error] [Net] fail".
            var logMessage = string.Format("{0}: {2}{1}", time, message, isError ? "[error] " : null);
            log(logMessage, isError);
        }

        private void log(string logMessage, bool isError)
        {
            if (isError)
                UnityEngine.Debug.LogError(logMessage);
            else
                UnityEngine.Debug.Log(logMessage);
        }
    }
}
