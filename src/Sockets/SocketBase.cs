using System;
using System.Net;
using System.Net.Sockets;

namespace CALBETEC.Mercury.Common.Sockets
{
	/// <summary>
	/// Wraps one connected TCP socket: MercurySocketConnection hands each accepted connection to an
	/// instance, and clients connect through one.
	/// </summary>
	public class SocketBase
	{
		/// <summary>
		/// Returned by Receive when no data arrived within the timeout.
		/// </summary>
		public const int ST_SOCKET_TIMEOUT = -1;
		/// <summary>
		/// Returned when the connection was closed while receiving.
		/// </summary>
		public const int ST_SOCKET_CLOSED = -2;

		private Socket _socket;
		private Log _log;

		public SocketBase()
		{
			_log = new Log(this.GetType());
		}

		public Socket Socket
		{
			get { return _socket; }
			set { _socket = value; }
		}

		protected Log Log
		{
			get { return _log; }
		}

		/// <summary>
		/// Called once the Socket is set for an accepted connection. The default does nothing.
		/// </summary>
		public virtual void OnConnect()
		{
		}

		/// <summary>
		/// Connects to the given address and port; a failure is thrown to the caller.
		/// </summary>
		public void Connect(string ipAddress, int port, bool logSuccess, bool logFailure)
		{
			try
			{
				_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				_socket.Connect(new IPEndPoint(IPAddress.Parse(ipAddress), port));
				if (logSuccess)
					Log.Write(LogLevel.Verbose, "Socket connected to {0}:{1}.", ipAddress, port);
			}
			catch (Exception ex)
			{
				if (logFailure)
					Log.Write(LogLevel.Debug, "Socket failed to connect to {0}:{1}.", ex, ipAddress, port);
				throw;
			}
		}

		public bool IsConnected()
		{
			return _socket != null && _socket.Connected;
		}

		/// <summary>
		/// Sends the whole buffer and returns the number of bytes sent.
		/// </summary>
		public int Send(byte[] data)
		{
			int sent = 0;
			while (sent < data.Length)
			{
				sent += _socket.Send(data, sent, data.Length - sent, SocketFlags.None);
			}
			return sent;
		}

		/// <summary>
		/// Waits up to timeout milliseconds (a negative timeout waits without limit) for data and
		/// reads at most size bytes into buffer at offset.
		/// </summary>
		/// <returns>The number of bytes read, 0 when the peer closed the connection, or ST_SOCKET_TIMEOUT.</returns>
		public int Receive(byte[] buffer, int size, int offset, SocketFlags flags, int timeout)
		{
			if (!_socket.Poll(timeout < 0 ? -1 : timeout * 1000, SelectMode.SelectRead))
			{
				return ST_SOCKET_TIMEOUT;
			}
			return _socket.Receive(buffer, offset, size, flags);
		}

		public void Close()
		{
			if (_socket != null)
			{
				_socket.Close();
			}
		}
	}
}
