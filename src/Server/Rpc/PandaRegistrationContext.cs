/*
 * Groups the registration strings passed to socialAuthentication, from ids and social profile to
 * auth tokens, push token, partner, device model, UTC offset and version. Because it is a struct
 * it is copied on assignment, so fields set on a copy leave the original unchanged.
 */
namespace Server.Rpc {
    public struct PandaRegistrationContext {
        public string id;
        public string environment;
        public string socialId;
        public string socialNickname;
        public string gameCenterAuthToken;
        public string playServicesAuthToken;
        public string pushToken;
        public string partner;
        public string deviceModel;
        public string clientUTC0Offset;
        public string version;
        public string appsFlyerId;
    }
}
