/*
 * Keeps one TCP connection on a background worker thread and exchanges zero-terminated messages
 * over it. connect starts the worker, which tries IPv4 and then IPv6. It then loops about once a
 * millisecond, reading available bytes, cutting them into messages at zero bytes with splitData,
 * and sending at most one queued message per pass. send only enqueues, under a lock shared with
 * the worker. Events are raised through IHomeThreadHelper rather than directly on the worker.
 * close clears the active flag that ends the loop, and closeSync also waits for the worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
	public class TcpClientZE : INetworkClient
	{
		/// <summary>
		/// Size of the receive buffer, so the most bytes taken by one Receive call.
		/// </summary>
		public const int BufferSize = 4096;

		private readonly IHomeThreadHelper _homeThread;

		/// <summary>
		/// Set by connect and cleared by close, closeSync, a failed connect or the worker itself;
		/// the worker loop runs while it is true.
		/// </summary>
		private bool _active = false;
		private Queue<byte[]> _sendQueue;
		/// <summary>
		/// Holds the bytes of a message whose terminating zero has not arrived yet; it carries over
		/// between Receive calls.
		/// </summary>
		private MemoryStream _memoryStream;
		private Socket _client;
		private Thread _worker;

		public TcpClientZE(IHomeThreadHelper homeThread)
		{
			_homeThread = homeThread;
		}

		#region Public interface

	    public event Action<INetworkClient> onConnected;
	    public event Action<INetworkClient, string> onConnectionError;
	    public event Action<INetworkClient, byte[]> onReceived;
	    public event Action<INetworkClient> onSent;
		public event Action<INetworkClient> onClosed;

		public bool isConnected
		{
			get { return _client != null && _client.Connected; }
		}

		public int sendTimeout
		{
			get { return _client == null ? 0 : _client.SendTimeout; }
			set { if (_client != null)_client.SendTimeout = value; }
		}

		public bool connect(string host, int port)
		{
			// A second connect while active is refused with false.
			if (_active) return false;

			// Wait for a previously closed worker to finish before reusing the shared state.
			if (_worker != null && _worker.IsAlive)
				_worker.Join();

			_sendQueue = new Queue<byte[]>();
			_memoryStream = new MemoryStream();
			_worker = new Thread(mainCycle) { Name = "TcpClient Worker" };
			_active = true;

			_worker.Start(new ConnectionParameters(host, port));
			return true;
		}

		/// <summary>
		/// Only signals the worker; the worker closes the socket and raises onClosed later.
		/// </summary>
		public void close()
		{
			_active = false;
		}

		public void closeSync()
		{
			_active = false;
			if (_worker != null)
				_worker.Join();
		}

		/// <summary>
		/// Send data to the server.
		/// </summary>
		public void send(byte[] data)
		{
			// Data passed in before the socket exists, or after it is closed, is dropped silently.
			if (_client == null) return;

			// The extra last byte stays zero and terminates the message, matching the zero
			// delimiter that splitData looks for on receive.
			var arrayToSend = new byte[data.Length + 1];
			data.CopyTo(arrayToSend, 0);
			lock (_sendQueue)
			{
				_sendQueue.Enqueue(arrayToSend);
			}
		}
		#endregion

		private void mainCycle(object parameters)
		{
			var connectionParameters = (ConnectionParameters)parameters;
			try
			{
				// First, try to open IP4 socket
				_client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				_client.Connect(connectionParameters.host, connectionParameters.port);
				invokeOnConnected();
			}
			catch (SocketException ip4exception)
			{
				_client.Close();
				try
				{
					// If IP4 failed - try open IP6
					_client = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
					_client.Connect(connectionParameters.host, connectionParameters.port);
					invokeOnConnected();
				}
				catch (Exception ip6exception)
				{
					_client.Close();
					_client = null;
					_active = false;
					invokeOnConnectionError(string.Format("AddressFamily.InterNetwork failed with {0}\n\nAddressFamily.InterNetworkV6 failed with {1}", ip4exception, ip6exception));
					return;
				}
			}
			catch (Exception exception)
			{
				_client.Close();
				_client = null;
				_active = false;
				invokeOnConnectionError(exception.ToString());
				return;
			}

			var buffer = new byte[BufferSize];
			try
			{
				while (_active)
				{
					// The 1 ms sleep keeps the polling loop from spinning a core.
					Thread.Sleep(1);
					if (!_client.Connected)
					{
						close();
						break;
					}

					// Poll also reports readable when the peer has closed; Receive then returns 0
					// and the else branch runs.
					if (_client.Available > 0 || _client.Poll(0, SelectMode.SelectRead))
					{
						var dataLength = _client.Receive(buffer);
                        if (dataLength > 0)
						{
							List<byte[]> messages = splitData(buffer, dataLength);

							if (messages.Count > 0)
							{
								for (int i = 0; i < messages.Count; i++)
								{
									invokeOnReceived(messages[i]);
								}
							}
						}
						else
						{
							// On a remote close, bytes still buffered without a terminator are
							// delivered as a last message when more than one byte is pending.
							if (_memoryStream.Length > 1)
							{
								invokeOnReceived(_memoryStream.ToArray());
							}
							close();
						}
					}

					if (_sendQueue.Count > 0)
					{
						// The count is checked again under the lock; one message is sent per pass,
						// so a backlog of n messages takes at least n passes.
						lock (_sendQueue)
						{
							if (_sendQueue.Count > 0)
							{
								var arrayToSend = _sendQueue.Dequeue();
								_client.Send(arrayToSend);
								invokeOnSent();
							}
						}
					}
				}
			}
			catch (SocketException)
			{
				close();
			}

			internalClose();
		}

		/// <summary>
		/// Closes the socket and raises onClosed only if a socket is still held; nulling _client
		/// limits this to once per connection.
		/// </summary>
		private void internalClose()
		{
			if (_client != null)
			{
				_active = false;
				_client.Close();
				_client = null;
				invokeOnClosed();
			}
		}

		private void invokeOnConnectionError(string error)
		{
			// The error text is handed to the home thread, and the subscriber check happens there,
			// when the action runs.
			_homeThread.execute(x =>
			{
			    if (onConnectionError != null) onConnectionError(this, error);
			});
		}

		private void invokeOnConnected()
		{
			_homeThread.execute(x =>
			{
			    if (onConnected != null) onConnected(this);
			});
		}

		private void invokeOnClosed()
		{
			_homeThread.execute(x =>
			{
			    if (onClosed != null) onClosed(this);
			});
		}

		private void invokeOnSent()
		{
			_homeThread.execute(x =>
			{
			    if (onSent != null) onSent(this);
			});
		}

		private void invokeOnReceived(byte[] data)
		{
			_homeThread.execute(x =>
			{
			    if (onReceived != null) onReceived(this, data);
			});
		}

		/// <summary>
		/// Each zero byte ends a message: bytes before it are appended to _memoryStream, the
		/// stream's contents become one message and a fresh stream starts. Each message is its own
		/// array, independent of the reused receive buffer. Example: "AB\0\0C" yields one message
		/// AB, skips the empty one between the zeros, and leaves C buffered for the next read.
		/// </summary>
		private List<byte[]> splitData(byte[] data, int dataLength)
		{
			var result = new List<byte[]>();
			int startPosition = 0;
			for (int i = 0; i < dataLength; i++)
			{
				if (data[i] == 0)
				{
					int lenght = i - startPosition;
					_memoryStream.Write(data, startPosition, lenght);
					var arrayPart = _memoryStream.ToArray();
					if (arrayPart.Length != 0)
						result.Add(arrayPart);
					_memoryStream = new MemoryStream();
					startPosition = i + 1;
				}
			}
			if (startPosition < dataLength)
			{
                int lenght = dataLength - startPosition;
				_memoryStream.Write(data, startPosition, lenght);
			}

			return result;
		}

		private class ConnectionParameters
		{
			public string host;
			public int port;

			public ConnectionParameters(string host, int port)
			{
				this.host = host;
				this.port = port;
			}
		}
	}
}
