/*
 * Process-wide send and receive delay settings in milliseconds, zero until set.
 */
using UnityEngine;
using Server;

namespace Platform.DebugStuff {
    public static class NetworkConditioner
    {

        public static int receiveDelayMs { get; set; }
        public static int sendDelayMs { get; set; }
    }
}
