/*
 * Declares social sign-in: authenticating with an optional callback, logging out, waiting with a
 * millisecond timeout and fetching verification data. It also exposes the signed-in user and the
 * server authentication data.
 */
using System;

namespace Platform.SocialStuff {
    public interface IAuthenticationProvider {
        /// <summary>
        /// Nullable, so null is a third state besides true and false and has to be checked apart
        /// from false.
        /// </summary>
        bool? authenticated { get; }
        SocialUser user { get; }
        object serverAuthenticationData { get; }
        bool authenticationTimeout { get; }

        void authenticate(Action onDone = null);
        void logout(Action onDone);
        IWaitWithTimeout waitForAuthentication(int timeoutMs);
        void getVerificationData(Action<object> onDone, Action<string> onError);
    }
}
