/*
 * Exposes parameterless events so subscribers can react to the app quitting, suspending and
 * resuming.
 */
using System;

namespace Platform.App {
    public interface IApplicationBehaviour {
        event Action onQuit;
        event Action onSuspend;
        event Action onResume;
    }
}
