/*
 * Turns the callback-based socialAuthentication call into a coroutine instruction that signals
 * once the reply or the error arrives, keeping the result in properties for the caller to read
 * afterwards.
 */
using Server;
using Data.Server;
using Data.Settings;

namespace Server.Rpc
{
	public class RpcPandaServerContext : IRpcPandaServerContext
	{
		private readonly IRpcPandaServer _rpcPanda;

		public RpcPandaServerContext(IRpcPandaServer rpcPanda)
		{
			_rpcPanda = rpcPanda;
		}


		public SocialApplication socialApplicationReply {get; private set;}
		public FrontServerParameters frontServerParameters {get; private set;}
		public ConnectionParameters connectionParameters {get; private set;}
		public string bundlePart {get; private set;}
		public string error {get; private set;}
		public bool isError { get { return !string.IsNullOrEmpty(error); } }


		public ICoroutineInstruction socialAuthentication(PandaRegistrationContext data)
		{
		    var state = new WaitForSignal();
			// Cleared before each call so isError reflects only this call; a failed call leaves
			// any earlier socialApplicationReply in place.
			error = null;
            _rpcPanda.socialAuthentication(data,
            (reply) =>
            {
				socialApplicationReply = reply;
                state.signal();
            },
            (error) =>
			{
				this.error = error;
				state.signal();
			});

		    return state;
		}

	}
}
