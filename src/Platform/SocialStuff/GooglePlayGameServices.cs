/*
 * Signs in to Google Play Games and requests an ID token, which is kept as the server
 * authentication data. It records in the game settings whether to ask for sign-in again. The
 * outcome arrives asynchronously in the Authenticate callback, which fills the user, the token and
 * the state that GameServicesWaitWithTimeout polls. Signing out clears that state and restarts the
 * game through the game controller.
 */
using System;
using Data.Settings;
using Game;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Platform.SocialStuff {
    public class GooglePlayGameServices : AuthenticationProviderBase {
        private const string LogTag = "GameServices";

        public GooglePlayGameServices(ILog log, IHomeThreadHelper homeThread) : base(log, homeThread) {
        }

        public override void authenticate(Action onDone = null) {
            // The client is configured, initialised and activated before Authenticate is called
            // through PlayGamesPlatform.Instance.
            PlayGamesPlatform.DebugLogEnabled = true;

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .RequestIdToken()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);

            // Activate the Google Play Games platform
            PlayGamesPlatform.Activate();

            // authenticate
            PlayGamesPlatform.Instance.Authenticate((success) => {
                this.authenticated = success;
                if (success) {
                    // user data
                    this.user = new SocialUser {
                        id = PlayGamesPlatform.Instance.GetUserId(),
                        userName = PlayGamesPlatform.Instance.GetUserDisplayName(),
                        alias = PlayGamesPlatform.Instance.GetUserDisplayName()
                    };
                    _log.LogFormat(LogTag, "Authentication result: {0}, id: {1}, userName: {2}, alias: {3}", authenticated, user.id, user.userName, user.alias);

                    string token = PlayGamesPlatform.Instance.GetIdToken();
                    Debug.LogError("--- --- --- token received");
                    serverAuthenticationData = token;
                    IGameSettings settings = TheGame.ioc.getClass<IGameSettings>(false);
                    // A successful sign-in sets googlePlayAskAuth to true and saves the settings;
                    // onDone is called only on success.
                    settings.settings.googlePlayAskAuth = true;
                    settings.save();

                    if (onDone != null) {
                        onDone();
                    }
                }
                else {
                    // Failure resets authenticated to null rather than false, so a wait from
                    // waitForAuthentication keeps reporting not ready until its deadline.
                    // googlePlayAskAuth is set to false, and onDone is not called.
                    _log.LogFormat(LogTag, "Game Services Auth failed!");
                    this.serverAuthenticationData = null;
                    this.authenticated = null;
                    IGameSettings settings = TheGame.ioc.getClass<IGameSettings>(false);
                    settings.settings.googlePlayAskAuth = false;
                    settings.save();
                }

            }, false);
        }

        public override IWaitWithTimeout waitForAuthentication(int timeoutMs) {
            return new GameServicesWaitWithTimeout(timeoutMs, this);
        }

        public override void getVerificationData(Action<object> onDone, Action<string> onError) {
            // Clears any stored token and passes null to onDone; onError is never called.
            serverAuthenticationData = null;
            if (onDone != null) {
                onDone(null);
            }
        }

        public override void logout(Action onDone) {
            // Only a signed-in session is signed out, flagged to ask for sign-in again, cleared
            // and followed by a game restart; onDone runs in every case.
            if (PlayGamesPlatform.Instance.IsAuthenticated()) {
                // signout
                PlayGamesPlatform.Instance.SignOut();
                IGameSettings settings = TheGame.ioc.getClass<IGameSettings>(false);
                settings.settings.googlePlayAskAuth = true;
                settings.save();

                this.serverAuthenticationData = null;
                this.authenticated = null;

                // Reset gamecontroller
                var gameController = TheGame.ioc.getClass<IGameController>(false);
                gameController.restartTheGame(true, "User changed", 0);
            }

            if (onDone != null) {
                onDone();
            }
        }
    }
}
