/*
 * Carries a line-based text protocol over a network client. Outgoing messages are JSON with an
 * "ALL " or "PAS JSN " prefix and a numbered "id>" header, and each is kept in a send queue.
 * Incoming data is split into packets, Base64 zlib payloads are decoded, and each packet is routed
 * either as a service word (ACK, RSY, POON, errors) or as JSON data. After connect and
 * authenticate, an ACK carrying a reconnect key marks the link authorized and starts a NOOP
 * keepalive and a one-second silence check. On a client error or close it tries one soft reconnect
 * and raises onReconnect; restore then sends RSY, and the server's RSY reply resends queued
 * packets, otherwise onConnectionClosed is raised.
 */
namespace Server
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    using UnityEngine;

    using Common;
    using Server.Algorithms;

    /// <summary>
    /// One incoming unit. number is the id before '&gt;', 0 when there is none. raw is the text
    /// after the header and any decoding. data is set only when raw starts with '{' and parses as
    /// JSON. processPacket fills the error fields.
    /// </summary>
    public class XPacket
    {
        public string raw { get; set; }
        public Dictionary<string, object> data { get; set; }
        
        public int number { get; set; } = 0;
        public bool isGroup {get; set; } = false;
        public string name { get; set; } = null;
        public bool error {get; set;} = false;
        public string descr {get; set;} = null;
        public bool fatal {get; set;} = false;
    }

    public class XConnection : IXConnection, IDisposable
    {
        private const string LogTag = "XConnection";

        /// <summary>
        /// What the lobby's sign-in gives the game servers; mac is the token sent in SYN.
        /// </summary>
        public class CredentialsInfo
        {
            public readonly long userId;
            public readonly string mac, noncestr, timestamp, userType;
            public readonly bool subscriptionAvailable;

            public CredentialsInfo(long userId, string mac, string noncestr, string timestamp, string userType, bool subscriptionAvailable)
            {
                this.userId = userId;
                this.mac = mac;
                this.noncestr = noncestr;
                this.timestamp = timestamp;
                this.userType = userType;
                this.subscriptionAvailable = subscriptionAvailable;
            }
        }
        /// <summary>
        /// Splits a buffer holding several numbered packets: a match starts at a digit run followed
        /// by '&gt;' and lazily extends to just before the next such run or the end, so
        /// "5&gt;{..}6&gt;{..}" yields "5&gt;{..}" and "6&gt;{..}". Text before the first number is
        /// not matched, and digits followed by '&gt;' inside a payload also start a new match.
        /// </summary>
        private const string SingleMessageRegex = @"(\d+>.*?)(?=\d+>|$)";

        private readonly ILog _log;
        private readonly ISmartFactory<INetworkClient> _networkClientFactory;
        private readonly Core.IEventDispatcher _dispatcher;
        private readonly IJsonToDictionary _jsonToDictionary;
        private readonly ITimer _timer;
        private readonly Data.IArchiver _archiver;
        private readonly IScheduler _scheduler;

        private INetworkClient _networkClient;
        private bool _authInitiated = false;
        private bool _authorized = false;

        private string _host = null;
        private string SubTag = null;
        private int _port = 0;

        private const int MAX_BUFFER_SIZE = 400;
        /// <summary>
        /// connect resets the queue with 1, and sendRaw takes each outgoing id from nextPacketId
        /// and enqueues the numbered packet.
        /// </summary>
        private PacketsQueue _sendQueue = new PacketsQueue(MAX_BUFFER_SIZE, 1);
        /// <summary>
        /// Stays null until the first data arrives, and connectionTimedOut returns false while it
        /// is null, so no timeout fires before the server has sent anything.
        /// </summary>
        private DateTime? _lastReceiveTime = null;
        private DateTime _nopSendedTime = DateTime.Now;
        /// <summary>
        /// Number of the last numbered incoming packet; restore sends it with the reconnect key.
        /// </summary>
        private int _lastMessageID = 0;
        private string _reconnectKey = null;

        private bool _active = false;
        private bool _tryToReconnect = false;
        /// <summary>
        /// All four values are seconds. With more than 15 s of silence and no reconnect pending,
        /// the one-second check closes the client; after more than 25 s, onErrorOrDisconnect gives
        /// up instead of reconnecting.
        /// </summary>
        private const int NOP_INTERVAL = 15;
        private const int RECONNECT_INTERVAL = 5;
        private const int TCP_CLIENT_RECONNECT_TIMEOUT = 15;
        private const int TCP_CLIENT_TIMEOUT = 25;
        private ITimerTask _nopTimer = null;
        private ITimerTask _ponTimer = null;

        private Regex _packetRegex = null;

        public XConnection(ISmartFactory<INetworkClient> networkClientFactory,
            ILog log,
            Core.IEventDispatcher dispatcher,
            ITimer timer,
            IScheduler scheduler,
            IJsonToDictionary jsonToDictionary,
            Data.IArchiver archiver)
        {
            _log = log;
            _dispatcher = dispatcher;
            _timer = timer;
            _scheduler = scheduler;
            _jsonToDictionary = jsonToDictionary;
            _archiver = archiver;

            // Both timers run only between an ACK or RSY, which start them, and reset, which
            // suspends them.
            _nopTimer = _timer.create(NOP_INTERVAL * 1000, false, onNopTimer);
            _ponTimer = _timer.create(1 * 1000, false, onPonTimer);

            _packetRegex = new Regex(SingleMessageRegex);

            _networkClientFactory = networkClientFactory;
        }

        public event Action onConnected;
        public event Action onConnectionClosed;
        public event Action onReconnect;
        public event Action onAuthenticated;
        public event Action<Dictionary<string, object>> onData;
        public event Action<Dictionary<string, object>> onError;

        public bool active { get { return _active; } }
        public bool ready { get { return _active && _authorized; } }
        /// <summary>
        /// A soft reconnect needs a finished authentication, a reconnect key from ACK, and no
        /// attempt already running, so a failure during a reconnect ends the connection.
        /// </summary>
        private bool _reconnectPossible { get { return _authorized && !string.IsNullOrEmpty(_reconnectKey) && !_tryToReconnect; } }

        private enum CloseReason
        {
            CLOSE_REASON_DISCONNECT,
            CLOSE_REASON_ERROR,
            CLOSE_REASON_BUFFER_OVERFILLED,
            CLOSE_REASON_MANUAL
        }

        /// <summary>
        /// Removes only the two timers; the network client is not closed here.
        /// </summary>
        public void Dispose()
        {
            _timer.remove(_nopTimer);
            _timer.remove(_ponTimer);
        }

        /// <summary>
        /// Restarts packet numbering and empties the send queue, so nothing from an earlier session
        /// is resent. It returns the client's own connect result; the outcome arrives later through
        /// the attached handlers.
        /// </summary>
        public bool connect(string host, int port, ServerType type)
        {
            _active = true;
            _lastMessageID = 0;
            _sendQueue.reset(1);
            _host = host;
            _port = port;
            SubTag = string.Format("[{0}]", type);

            _log.LogFormat(LogTag, SubTag + " Connecting to frontend at {0}:{1}", _host, _port);
            // Detaches the handlers from the old client first, so its late close or error events
            // cannot reach this connection; a client still open is closed with its handshake.
            closeClient(_networkClient);
            close(CloseReason.CLOSE_REASON_MANUAL);
            _networkClient = createClient();
            Game.Stat.InitStatHelper.sendEvent (Game.Stat.InitStatHelper.InitStep.run_step_client_xconnect, new object[]{ "status/pd", "rqst" });
            return _networkClient.connect(host, port);
        }

        /// <summary>
        /// _active is cleared first, so onErrorOrDisconnect ignores any close event that follows;
        /// the handlers stay attached to the client being closed.
        /// </summary>
        public void closeSync()
        {
            _active = false;
            reset();

            if (_networkClient != null)
            {
                _networkClient.closeSync();
                _networkClient = null;
            }
        }

        /// <summary>
        /// Only one SYN goes out per connection, because _authInitiated stays set until reset
        /// clears it. The extra object is serialized to JSON and Base64-encoded, so it forms one
        /// space-free token in the space-separated command.
        /// </summary>
        public void authenticate(string backendId, string connectAuth, object extra)
        {
            if (_authInitiated)
            {
                _log.Log(LogTag, SubTag + " already authorized or authorizing!");
                return;
            }

            Game.Stat.InitStatHelper.sendEvent (Game.Stat.InitStatHelper.InitStep.run_step_client_xconnect, new object[]{ "status/pd", "rcpt" });
            _authInitiated = true;

            string extraString = Convert.ToBase64String(Common.Utils.stringToByteArray(_jsonToDictionary.serialize(extra)));

            // put is called directly, so SYN carries no id and is not queued for resending.
            put("SYN QUE " + backendId + " " + connectAuth + " " + extraString);
        }

        /// <summary>
        /// Sends the key from the last ACK and the id of the last numbered packet received; like
        /// SYN it is neither numbered nor queued.
        /// </summary>
        public void restore()
        {
            put("RSY " + _reconnectKey + " " + _lastMessageID);
        }

        /// <summary>
        /// Every message sent this way, NOOP included, is numbered and queued before it is written,
        /// e.g. "7&gt;PAS JSN {...}", so an RSY reply can resend it. When there is no client, put
        /// logs an error but the packet remains queued.
        /// </summary>
        public void sendRaw(string rawData)
        {
            string packet = string.Format("{0}>{1}", _sendQueue.nextPacketId, rawData);
            _sendQueue.enqueue(packet);
            put(packet);
        }

        public void sendMessage(Data.Server.SMBase message, bool isGroup = false)
        {
            send(message, isGroup);
        }

        public void send(object message, bool isGroup = false)
        {
            string prefix = isGroup ? "ALL " : "PAS JSN ";  //packet, always have JSON
            string data = this._jsonToDictionary.serialize(message);
            this.sendRaw(prefix + data);
        }

        #region Client

        /// <summary>
        ///     Создание подключение для клиента
        /// </summary>
        private INetworkClient createClient()
        {
            INetworkClient client = _networkClientFactory.create() as INetworkClient;

            // These four handlers are the only way the client reaches this connection, and
            // closeClient removes exactly these four.
            client.onConnected += onTcpClientConnectedHandler;
            client.onClosed += onTcpClientClosedHandler;
            client.onReceived += onTcpClientReceived;
            client.onConnectionError += onTcpClientConnectionErrorHandler;

            client.sendTimeout = 10000;

            return client;
        }

        private void closeClient(INetworkClient client)
        {
            if (client == null)
            {
                return;
            }

            client.onConnected -= onTcpClientConnectedHandler;
            client.onClosed -= onTcpClientClosedHandler;
            client.onReceived -= onTcpClientReceived;
            client.onConnectionError -= onTcpClientConnectionErrorHandler;
        }

        /// <summary>
        /// Closes and drops the current client, then calls reset; handlers stay attached and
        /// _active is unchanged. Because reset clears the reconnect key, any closed event that
        /// reaches onErrorOrDisconnect afterwards finds no soft reconnect possible.
        /// </summary>
        private void close(CloseReason reason)
        {
            if (_networkClient != null)
            {
                _log.LogFormat(LogTag, SubTag + " Connection closed ({0})", reason);
                _networkClient.close();
                _networkClient = null;
            }
            reset();
        }

        /// <summary>
        /// Suspends both timers and forgets authentication and the reconnect key; the send queue,
        /// _lastMessageID and _active are left as they are.
        /// </summary>
        private void reset()
        {
            _nopTimer.suspend();
            _ponTimer.suspend();

            _authInitiated = false;
            _authorized = false;
            _reconnectKey = null;
            _tryToReconnect = false;
        }

        private void put(string data)
        {
            if (_networkClient == null)
            {
                _log.LogError(LogTag, SubTag + " Can't send data to server! Connection closed!");
                return;
            }

            // A substring match, so any message containing NOOP or ping is kept out of the log and
            // updates _nopSendedTime instead.
            if (!data.Contains("NOOP") && !data.Contains("ping"))
            {
                _log.LogFormat(LogTag, SubTag + " OUT: {0}", data);
            }
            else
            {
                _nopSendedTime = DateTime.Now;
            }

            byte[] sendingData = Utils.stringToByteArray(data);
            _networkClient.send(sendingData);
        }

        private void onTcpClientConnectedHandler(INetworkClient client)
        {
            _log.Log(LogTag, SubTag + " Connected.");
            onConnected?.Invoke();
        }

        private void onTcpClientConnectionErrorHandler(INetworkClient client, string error)
        {
            Game.Stat.InitStatHelper.sendEvent (Game.Stat.InitStatHelper.InitStep.run_step_client_xconnect, new object[]{ "status/pd", "fail", "error/s", error });
            _log.LogErrorFormat(LogTag, SubTag + " Connection failed! Reason: {0}", error);
            onErrorOrDisconnect();
        }

        private void onTcpClientClosedHandler(INetworkClient client)
        {
            _log.LogError(LogTag, SubTag + " Connection closed!");
            onErrorOrDisconnect();
        }

        /// <summary>
        /// Does nothing once _active is false. More silence than TCP_CLIENT_TIMEOUT ends the
        /// connection without trying to reconnect, and so does a failed reconnectIfPossible;
        /// otherwise that call has already opened a new client.
        /// </summary>
        private void onErrorOrDisconnect()
        {
            if (!_active)
            {
                return;
            }

            bool close = false;
            if (connectionTimedOut(TCP_CLIENT_TIMEOUT))
            {
                _log.Log(LogTag, SubTag + " Connection timed out!");
                close = true;
            }
            else
            if (!reconnectIfPossible())
            {
                _log.Log(LogTag, SubTag + " Soft reconnect is impossible!");
                close = true;
            }

            // Ending clears authentication, _active and the reconnect flag, then raises
            // onConnectionClosed.
            if (close)
            {
                reset();
                _active = false;
                _tryToReconnect = false;
                onConnectionClosed?.Invoke();
            }
        }

        /// <summary>
        /// A chunk that parses as one packet is handled directly; "5&gt;{..}6&gt;{..}" fails JSON
        /// parsing as a whole and goes to the regex split instead. A chunk with no match, or any
        /// piece that fails to parse, closes the connection with an error, and pieces before the
        /// failed one have already been processed.
        /// </summary>
        public void onTcpClientReceived(INetworkClient client, byte[] data)
        {
            _lastReceiveTime = DateTime.Now;

            string receivedString = Utils.byteArrayToString(data);

            XPacket packet = parsePacket(receivedString);
            if (packet != null)
            {
                if (!receivedString.Contains("POON") && !receivedString.Contains("ping"))
                {
                    _log.LogFormat(LogTag, SubTag + " IN: {0}", receivedString);
                }
                processPacket(packet);
            } 
            else 
            {
                List<XPacket> packets = findPackets(receivedString);
                if (packets.Count == 0)
                {
                    _log.LogError(LogTag, SubTag + " Fatal error! No packets found");
                    close(CloseReason.CLOSE_REASON_ERROR);
                    return;
                }

                for(int i = 0; i < packets.Count; ++i)
                {
                    XPacket result = packets[i];
                    if (result == null)
                    {
                        _log.LogError(LogTag, SubTag + " Fatal error! Faulty packet parsing");
                        close(CloseReason.CLOSE_REASON_ERROR);
                        return;
                    }

                    processPacket(result);
                }
            }                
        }

        /// <summary>
        /// Raises onReconnect, then detaches the old client without closing it and connects a new
        /// one to the stored host and port. _tryToReconnect then blocks further attempts and the
        /// 15-second close until an RSY reply clears it.
        /// </summary>
        private bool reconnectIfPossible()
        {
            bool result = _reconnectPossible;
            if (result)
            {
                onReconnect?.Invoke();
                _log.LogError(LogTag, SubTag + " Try to socket reconnect!");
                closeClient(_networkClient);
                _networkClient = createClient();
                _networkClient.connect(_host, _port);
                _tryToReconnect = true;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// n is the last id the server reports as received, and by the log text resending starts at
        /// n + 1. If the queue cannot supply packets from n on, they cannot be replayed and the
        /// connection is closed. Otherwise older packets are cropped and the rest are written again
        /// in order. The loop dequeues them all, so the queue is empty afterwards.
        /// </summary>
        private void emptitizeBuffer(int n)
        {
            if (!_sendQueue.havePacketsFrom(n))
            {
                _log.LogError(LogTag, SubTag + " BUFFER-OVERFILLED");
                close(CloseReason.CLOSE_REASON_BUFFER_OVERFILLED); // потеря пакетов, закрыть соединение
                return;
            }
            _sendQueue.cropPacketsUntil(n);

            _log.LogFormat(LogTag, SubTag + " Resending messages to server from id {0}", n + 1);

            // сбросить поток, отправить все из очереди
            while (!_sendQueue.empty)
            {
                put(_sendQueue.dequeue());
            }
        }

        #region Packet logic       

        /// <summary>
        /// Logs each piece except ping and POON traffic and keeps parsePacket's result, which may
        /// be null, so the caller checks every entry.
        /// </summary>
        private List<XPacket> findPackets(string bufferString)
        {
            List<XPacket> result = new List<XPacket>();
            MatchCollection parts = _packetRegex.Matches(bufferString);
            for (int i = 0; i < parts.Count; i++)
            {
                Match match = parts[i];
                var groupValue = match.Groups[1].Value;
                if (!groupValue.Contains("POON") && !groupValue.Contains("ping"))
                {
                    _log.Log(LogTag, SubTag + " IN: " + groupValue);
                }
                XPacket packet = parsePacket(groupValue);
                result.Add(packet); 
            }

            return result;
        }

        /// <summary>
        /// Reads an optional leading number, which must be followed by '&gt;'. A next character 'D'
        /// marks the rest as Base64 zlib data, and the decoded text becomes the payload. A payload
        /// starting with '{' must parse as JSON or the packet is rejected with null. For example,
        /// "7&gt;{"name":"x"}" gives number 7 and data with name x, while "ACK k" gives number 0
        /// and null data.
        /// </summary>
        private XPacket parsePacket(string packetString)
        {
            int offset = 0;
            XPacket packet = new XPacket();

            char[] buffer = packetString.ToCharArray();
            int readedPacketIndex = readPacketIndex(buffer, ref offset);
            if (readedPacketIndex != -1)
            {
                if (buffer[offset] != '>')
                {
                    _log.LogError(LogTag, SubTag + string.Format(" Bad packet! Expected '>' but '{0}' found.", buffer[offset]));
                    return null;
                }
                offset++;
                packet.number = readedPacketIndex;
            }

            if (buffer[offset] == 'D')
            {
                offset++;
                byte[] toDecode = Convert.FromBase64CharArray(buffer, offset, buffer.Length - offset);
                byte[] data = _archiver.decompressZlib(toDecode);

                // After decoding, offset restarts at 0, and the decoded text is not checked for
                // another number.
                buffer = Utils.byteArrayToString(data).ToCharArray();
                offset = 0;
                _log.Log(LogTag, SubTag + " IN-DECODED: " + new string(buffer));
            }

            packet.raw = (offset > 0) ? new string(buffer, offset, buffer.Length - offset) : new string(buffer);
            if (packet.raw[0] == '{')
            {
                try
                {
                    packet.data = _jsonToDictionary.parse(packet.raw, false);
                }
                catch { return null; }
            }
            
            return packet;
        }

        #endregion
        #region PacketHandler

        private void processPacket(XPacket packet)
        {
            // Unnumbered packets such as service replies leave the last id untouched, so restore
            // reports the last numbered one.
            if (packet.number > 0)
            {
                _lastMessageID = packet.number;
            }

            // service message
            if (packet.data == null)
            {
                string serviceData = packet.raw;
                string[] shopData = serviceData.Split(' ');
                string svrComm = serviceData.Length > 0 ? shopData[0] : string.Empty;

                // ACK followed by a key completes authentication: the key is kept for restore,
                // both timers start, and onAuthenticated is raised.
                if (svrComm == "ACK")
                {
                    _log.Log(LogTag, SubTag + " Authentication complete");
                    _authorized = true;
                    _nopTimer.start();
                    _ponTimer.start();
                    _reconnectKey = shopData[1];
                    onAuthenticated?.Invoke();
                }
                else
                if (svrComm == "RSY")
                {
                    _log.Log(LogTag, SubTag + " RECONNECTED");

                    int messageID = 0;
                    // The RSY reply carries the last id the server received. emptitizeBuffer may
                    // close the connection, which leaves _networkClient null and returns here
                    // before the timers restart.
                    if (int.TryParse(shopData[1], out messageID))
                    {
                        emptitizeBuffer(messageID);
                        if (_networkClient == null)
                        {
                            return;
                        }
                    }
                    else
                    {
                        _log.LogError(LogTag, SubTag + " Failed to reconnect! Bad packet from server has been received!");
                        close(CloseReason.CLOSE_REASON_ERROR); // неверный ответ сервера
                        return;
                    }
                    
                    if (!_nopTimer.active)
                    {
                        _nopTimer.start();
                    }
                    if (!_ponTimer.active)
                    {
                        _ponTimer.start();
                    }
                    _dispatcher.executeEvent("XConnection.ConnectionRestored");
                    _tryToReconnect = false;
                    _authorized = true;
                }
                else 
                if (svrComm != "POON")
                {
                    // Error and ERR are fatal: the reconnect key is cleared and the connection
                    // closed, so no soft reconnect follows.
                    if (svrComm == "Error" || svrComm == "ERR")
                    {
                        packet.error = true;
                        packet.fatal = true;
                        packet.name = "_sys_front_" + svrComm;
                        packet.descr = shopData.Length > 1 ? shopData[1] : svrComm;
                        _reconnectKey = null;
                        close(CloseReason.CLOSE_REASON_ERROR);
                    } else {
                        packet.error = true;
                        packet.fatal = true;
                        packet.name = "_unknown";
                        packet.descr = "unknown protocol response";
                    }
                }
            }
            // data message
            else
            {
                if (packet.data.ContainsKey("name"))
                {
                    packet.name = (string)packet.data["name"];
                }

                // fail response
                if (packet.name == "FAIL")
                {
                    if (packet.isGroup) return; // ignore

                    packet.error = true;
                    if (packet.data.ContainsKey("type"))
                    {
                        packet.name = (string)packet.data["type"];
                    } else {
                        packet.name = string.Empty;
                    }
                    packet.fatal = !string.IsNullOrEmpty(packet.name) && packet.name[0] == '@';
                    if (packet.fatal)
                    {
                        packet.name = packet.name.Substring(1);
                    }

                    onError?.Invoke(packet.data);
                    _dispatcher.executeEvent("XConnection.Error", packet);
                    if (packet.fatal)
                    {
                        close(CloseReason.CLOSE_REASON_ERROR);
                    }
                }
                // status, client or other response
                else
                {
                    if (packet.data == null)
                    {
                        _log.LogError(LogTag, SubTag + " A bad message container has been received from server!");
                        return;
                    }
                    
                    onData?.Invoke(packet.data);
                }
            }
        }
        #endregion

        #region Utility

        /// <summary>
        /// NOOP goes through sendRaw, so it is numbered and queued like any message, but put keeps
        /// it out of the log.
        /// </summary>
        private void onNopTimer(object parameter)
        {            
            sendRaw("NOOP");
        }

        /// <summary>
        /// Runs each second once started. More than 15 s of silence with no reconnect pending
        /// closes and drops the client. The 25-second branch is reached only while a reconnect is
        /// pending, because longer silence without one takes the first branch; it also suspends
        /// this timer.
        /// </summary>
        private void onPonTimer(object a)
        {       
            if (connectionTimedOut(TCP_CLIENT_RECONNECT_TIMEOUT) && !_tryToReconnect)
            {
                _log.LogError(LogTag, SubTag + " Reconnect Timeout!!!!");                
                if (_networkClient != null)
                {
                    _networkClient.close();
                }                    
                _networkClient = null;
            }
            else if (connectionTimedOut(TCP_CLIENT_TIMEOUT))
            {
                _log.LogError(LogTag, SubTag + " Timeout!!!!");                
                _ponTimer.suspend();
                if (_networkClient != null)
                {
                    _networkClient.close();
                }
                _networkClient = null;
            }
        }

        /// <summary>
        /// Compares fractional seconds since the last received chunk with checkTime, e.g. 15.4
        /// against 15 counts as timed out; before any data it returns false.
        /// </summary>
        private bool connectionTimedOut(float checkTime)
        {
            if (_lastReceiveTime == null)
            {
                return false;
            }
            double diff = (DateTime.Now - _lastReceiveTime.Value).TotalSeconds;
            return diff > checkTime;
        }

        /// <summary>
        /// Advances offset past a leading digit run and returns its value, e.g. "12&gt;x" gives 12
        /// with offset 2; without a leading digit it returns -1 and leaves offset unchanged.
        /// </summary>
        private int readPacketIndex(char[] buffer, ref int offset)
        {
            // read index no
            int i = offset;
            for (; i < buffer.Length && char.IsDigit(buffer[i]); i++) { }
            if (i > offset)
            {
                string index = new string(buffer, offset, i - offset);
                offset = i;
                return int.Parse(index);
            }

            return -1;
        }

        #endregion
    }
}
