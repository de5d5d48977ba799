/*
 * Provider that signs in without any external service. Its authenticate runs through the
 * home-thread helper, fills a fixed user, sets serverAuthenticationData to a new empty object,
 * marks the provider authenticated and then calls onDone.
 */
using System;

namespace Platform.SocialStuff {
    public class GameCenterMock : AuthenticationProviderBase {
        public GameCenterMock(ILog log, IHomeThreadHelper homeThread)
            : base(log, homeThread) {
        }

        public override void authenticate(Action onDone = null) {
            // The state is set before onDone runs, so the callback already sees authenticated as
            // true.
            _homeThread.execute(_ => {
                this.user = new SocialUser {
                    id = "mock_id",
                    alias = "mock_alias",
                    userName = "Full Mock Name"
                };
                this.serverAuthenticationData = new object();
                this.authenticated = true;
                if (onDone != null) {
                    onDone();
                }
            });
        }

        public override IWaitWithTimeout waitForAuthentication(int timeoutMs) {
            return null;
        }

        public override void getVerificationData(Action<object> onDone, Action<string> onError) {
        }

        public override void logout(Action onDone) {
        }
    }
}
