/*
 * Declares server-client time reconciliation: offsets arrive as TimeSpan values and known server
 * timestamps update the clock. It converts server timestamps to client DateTime and reports the
 * current time, timestamp and offsets.
 */
using System;

namespace Server {
    public interface IServerTime {
        void updateOffsets(TimeSpan serverUTC0TimeOffset, TimeSpan clientUTC0TimeOffset);
        void updateKnownServerTime(long serverTime);
        /// <summary>
        /// Starts the clock drift over from one server timestamp.
        /// </summary>
        void initServerTimestamp(long serverTime);
        DateTime convertServerToClientTime(long serverTime);
        DateTime now { get; }
        long nowTimestamp { get; }
        DateTime nowClientOnServer { get; }
        long serverOffset { get; }
        long clientOffset { get; }
    }
}
