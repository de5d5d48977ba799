// Part of the engine stand-in (stubs/UnityEngine): the legacy Network API's player address.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        /// <summary>Filled only after an external connection, which the legacy networking never makes here.</summary>
        public string externalIP => "UNASSIGNED_SYSTEM_ADDRESS";
    }

    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }
}
