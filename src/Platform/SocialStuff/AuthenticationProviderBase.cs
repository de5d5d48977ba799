/*
 * Base for sign-in providers. It stores the log and the home-thread helper for subclasses and
 * exposes the signed-in state, which only subclasses may set.
 */
using System;

namespace Platform.SocialStuff {
    public abstract class AuthenticationProviderBase : IAuthenticationProvider {
        protected readonly ILog _log;
        protected readonly IHomeThreadHelper _homeThread;

        public abstract void authenticate(Action onDone = null);

        public abstract IWaitWithTimeout waitForAuthentication(int timeoutMs);

        public abstract void getVerificationData(Action<object> onDone, Action<string> onError);

        public abstract void logout(Action onDone);

        public AuthenticationProviderBase(ILog log, IHomeThreadHelper homeThread) {
            _log = log;
            _homeThread = homeThread;
        }

        /// <summary>
        /// Null means not yet known; subclasses also reset it to null after a failure or a
        /// sign-out.
        /// </summary>
        public bool? authenticated { get; protected set; }

        public SocialUser user { get; protected set; }

        public object serverAuthenticationData { get; protected set; }

        public bool authenticationTimeout { get; protected set; }
    }
}
