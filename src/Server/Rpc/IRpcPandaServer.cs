/*
 * Declares two forms of social authentication. IRpcPandaServer takes callbacks and also registers
 * push tokens. IRpcPandaServerContext returns a waitable instruction and exposes the reply, front
 * server parameters, connection parameters and error as properties.
 */
namespace Server.Rpc {
    public interface IRpcPandaServer {
        void socialAuthentication(PandaRegistrationContext data, System.Action<SocialApplication> onDone, System.Action<string> onError);
        void registerPushToken(string auth, string token, System.Action onDone, System.Action<string> onError);
    }

    public interface IRpcPandaServerContext {
        SocialApplication socialApplicationReply { get; }
        Data.Server.FrontServerParameters frontServerParameters { get; }
        ConnectionParameters connectionParameters { get; }
        string error { get; }
        bool isError { get; }

        ICoroutineInstruction socialAuthentication(PandaRegistrationContext data);
    }
}
