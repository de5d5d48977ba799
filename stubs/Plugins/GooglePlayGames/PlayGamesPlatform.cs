// Plug-in stand-in (stubs/Plugins/GooglePlayGames): Google Play Games sign-in. This stand-in never
// signs in: Authenticate always reports failure and there is no user or token.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi {
    public class PlayGamesClientConfiguration {
        public readonly bool requestIdToken;

        private PlayGamesClientConfiguration(bool requestIdToken) {
            this.requestIdToken = requestIdToken;
        }

        public class Builder {
            private bool _requestIdToken;

            public Builder RequestIdToken() {
                _requestIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() {
                return new PlayGamesClientConfiguration(_requestIdToken);
            }
        }
    }
}

namespace GooglePlayGames {
    public class PlayGamesPlatform {
        public static bool DebugLogEnabled;

        private static PlayGamesPlatform _instance;

        public static PlayGamesPlatform Instance {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// The configuration is dropped, so RequestIdToken has no effect here.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
            _instance = new PlayGamesPlatform();
        }

        /// <summary>
        /// Only returns the instance; Google Play Games' Activate also makes it Social.Active,
        /// which this leaves unchanged.
        /// </summary>
        public static PlayGamesPlatform Activate() {
            return Instance;
        }

        public void Authenticate(Action<bool> callback, bool silent) {
            if (DebugLogEnabled) {
                Debug.Log("PlayGamesPlatform: no Play Games service here, sign-in fails");
            }
            callback(false);
        }

        public bool IsAuthenticated() {
            return false;
        }

        public void SignOut() {
        }

        public string GetUserId() {
            return null;
        }

        public string GetUserDisplayName() {
            return null;
        }

        public string GetIdToken() {
            return null;
        }
    }
}
