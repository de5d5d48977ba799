/*
 * Keeps two kinds of clock correction. The first is the fixed UTC offsets of server and client,
 * set from the authentication reply. The second is a running estimate, in seconds, of how far the
 * server clock is ahead of the client clock, built from server timestamps. now shifts UtcNow by
 * that estimate, and the conversion methods add the client offset once it is known.
 */
using Core;
using Common;
using System;

namespace Server
{
    public class PiratesServerTime : IServerTime
    {
        // Смещения клиентских и серверных часов, получаемые с сервера после аутентификации.
        private TimeSpan _serverTimeOffset;
        private TimeSpan? _clientUTC0TimeOffset;

        // Различия между временем клиента и серверным временем, вычисляемая разница получения сообщения на
        // клиенте и значения server_time в этом сообщении.
        private double _clientServerDiff = 0;

        public void updateOffsets(TimeSpan serverUTC0TimeOffset, TimeSpan clientUTC0TimeOffset)
        {
            _clientUTC0TimeOffset = clientUTC0TimeOffset;
            _serverTimeOffset = serverUTC0TimeOffset;
        }

        public void updateKnownServerTime(long serverTime)
        {
            // A positive difference means the server clock is ahead of the device's UTC clock.
            var newDiff = serverTime - Utils.dateTimeToUnixTimeStamp(DateTime.UtcNow);

            // A zero value counts as "no measurement yet". After the first reading, each new
            // reading is averaged with the stored one: stored 10 and new 4 give 7, so older
            // readings lose half their weight each time.
            if (_clientServerDiff == 0)
            {
                _clientServerDiff = newDiff;
            }
            else
            {
                _clientServerDiff = (_clientServerDiff + newDiff) / 2;
            }
        }

        public void initServerTimestamp(long serverTime)
        {
            // Clears the estimate so that the next reading replaces it instead of being averaged
            // in.
            _clientServerDiff = 0;
            updateKnownServerTime(serverTime);
        }

        public DateTime convertServerToClientTime(long serverTime)
        {
            var res = Utils.unixTimeStampToDateTime(serverTime);
            // Before updateOffsets is called, the result stays in UTC; afterwards the client's
            // offset is added.
            if (_clientUTC0TimeOffset.HasValue) res = Utils.unixTimeStampToDateTime(serverTime).Add(_clientUTC0TimeOffset.Value);
            return res;
        }

        public DateTime now { get { return DateTime.UtcNow.AddSeconds(_clientServerDiff); } }
        public long nowTimestamp { get { return Utils.dateTimeToUnixTimeStamp(now); } }
        /// <summary>
        /// Reading .Value throws InvalidOperationException if updateOffsets has not run yet, unlike
        /// clientOffset, which falls back to 0.
        /// </summary>
        public DateTime nowClientOnServer { get { return now + _clientUTC0TimeOffset.Value; } }
        public long serverOffset { get { return (long)_serverTimeOffset.TotalSeconds; } }
        public long clientOffset { get { return _clientUTC0TimeOffset.HasValue ? (long)_clientUTC0TimeOffset.Value.TotalSeconds : 0; } }
    }
}
