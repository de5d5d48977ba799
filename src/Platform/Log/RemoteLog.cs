/*
 * Sends log lines as UTF-8 text over a TCP client to the host:port named in local settings,
 * prefixing each with the device id and an "m:" or "e:" marker. Messages logged while disconnected
 * are printed to the console and queued, and the queue is sent ahead of new messages once
 * connected. While connected, a repeating timer sends "p" every 3000 ms. On close or connection
 * error the client reconnects after the same delay, until shutdown clears the active flag. With no
 * host configured no client is created and every message is dropped.
 */
using System.Text;
using System.Collections.Generic;
using Server;

namespace Platform.Log
{
    /// <summary>
    /// withoutStackTrace and shutdown below hide the LogLogic members. Because ILog is listed
    /// again, calls through an ILog reference reach them, while through a LogLogic reference
    /// shutdown is still the empty base method.
    /// </summary>
    class RemoteLog : LogLogic, ILog
    {
        private const int DefaultPort = 8089;
        private const int reconnectTimeoutMs = 3000;

        private INetworkClient _client;

        private Core.ISettings _settings;
        private IScheduler _scheduler;
        private ITimer _timer;
        private IPlatformStuff _platformStuff;

        private string _deviceId;

        private bool active = true;
        private List<string> _delayedMessages = new List<string>();

        private string _host;
        private int _port;

        private ITimerTask _pingTimer;

        public RemoteLog(Core.ISettings settings, ITimer timer, IScheduler scheduler, IPlatformStuff platformStuff, IHomeThreadHelper homeThread)
        {
            _settings = settings;
            _timer = timer;
            _scheduler = scheduler;

            if (string.IsNullOrEmpty(_settings.localSettings.remoteLogHost))
            {
                return;
            }

            _client = new TcpClientZE(homeThread);
            _client.onClosed += onClientClosed;
            _client.onConnected += onClientConnected;
            _client.onConnectionError += onClientConnectionError;

            // Splits on the first colon only. Without a port part DefaultPort is used, and a port
            // that fails to parse leaves _port at 0 because TryParse writes 0 on failure.
            var parts = _settings.localSettings.remoteLogHost.Split(new char[] { ':' }, 2);
            _deviceId = platformStuff.getDeviceId();
            _host = parts[0];
            _port = DefaultPort;
            if (parts.Length == 2)
                int.TryParse(parts[1], out _port);
            _client.connect(_host, _port);
        }

        public bool withoutStackTrace { get; set; }
	
        public void shutdown()
        {
            // Cleared before closing so the close event that follows does not schedule a
            // reconnect.
            active = false;
            if (_client == null)
                return;
            _client.closeSync();
        }

        void onClientConnected(INetworkClient client)
        {
            // A new ping timer is created on each connect and suspended on close, so one runs per
            // connection.
            _pingTimer = _timer.create(reconnectTimeoutMs, true, delegate (ITimerTask x)
            {
                putNow("p");
            });
            sendDelayed();
        }

        void onClientClosed(INetworkClient client)
        {
            if (_pingTimer != null)
            {
                _pingTimer.suspend();
                _pingTimer = null;
            }
            if (active)
            {
                reconnect();
            }
        }

        void onClientConnectionError(INetworkClient client, string error)
        {
            if (active)
            {
                reconnect();
            }
        }

        private void reconnect()
        {
            // Rechecks the connection when the delay ends and skips connect if it came back
            // meanwhile.
            _scheduler.schedule(reconnectTimeoutMs, delegate (object parameter) {
                if (!_client.isConnected)
                {
                    _client.connect(_host, _port);
                }
            }, null);
        }

        private void sendDelayed()
        {
            // The count is read without the lock; the snapshot is taken under the lock and sent
            // outside it. Each message goes through put, so one that meets a dropped connection is
            // queued again.
            if (_delayedMessages.Count == 0)
                return;
            List<string> newCollection;
            lock (_delayedMessages)
            {
                newCollection = new List<string>(_delayedMessages);
                _delayedMessages.Clear();
            }
            foreach (var message in newCollection)
            {
                put(message);
            }
        }

        private void put(string data)
        {
            if (_client == null)
                return;
            if (!_client.isConnected)
            {
                System.Console.WriteLine("[D] " + data);
                lock (_delayedMessages)
                {
                    _delayedMessages.Add(data);
                }
                return;
            }
            // Sending the backlog first keeps messages in the order they were logged.
            sendDelayed();
            putNow(data);
        }

        private void putNow(string data)
        {
            _client.send(Encoding.UTF8.GetBytes(data));
        }

        protected override string getMessage(string tag, string message)
        {
            // Replaces the bracket format: tag "Net" and message "up" become "<device id>:Net:up",
            // and internalLog then adds "e:" or "m:" in front.
            return string.Format("{0}:{1}:{2}", _deviceId, tag, message);
        }

        protected override void internalLog(string message, bool isError, bool forceStackTrace)
        {
            put(isError ? "e:" + message : "m:" + message);
        }
    }
}
