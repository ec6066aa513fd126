using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Sockets;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	/// <summary>A server-side handler as a caller writes one: reads messages, waiting again after a
	/// receive timeout, until the peer closes.</summary>
	public class RecordingSocket : MercurySocketBase
	{
		public static BlockingCollection<string> Received = new BlockingCollection<string>();

		public override void OnConnect()
		{
			byte[] data = null;
			int count;
			while ((count = ReceiveData(ref data, 200)) > 0 || count == ST_SOCKET_TIMEOUT)
				if (count > 0) Received.Add(Encoding.ASCII.GetString(data));
			Received.Add(count == 0 ? "<closed>" : "<" + count + ">");
		}
	}

	public class RecordingListener : MercurySocketConnection
	{
		public override SocketBase CreateSocketInstance()
		{
			return new RecordingSocket();
		}
	}

	public class SocketTests
	{
		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private static byte[] Framed(string message)
		{
			byte[] body = Encoding.ASCII.GetBytes(message);
			byte[] framed = new byte[body.Length + 4];
			BitConverter.GetBytes(body.Length).CopyTo(framed, 0);
			body.CopyTo(framed, 4);
			return framed;
		}

		private static string Next()
		{
			string message;
			Assert.True(RecordingSocket.Received.TryTake(out message, 5000), "no message arrived");
			return message;
		}

		[Fact]
		public void LengthPrefixedMessagesArriveWholeThroughTheListener()
		{
			int port = FreePort();
			RecordingListener listener = new RecordingListener();
			Assert.True(listener.Bindport(port));
			listener.ListenOnNewThread();

			// ListenOnNewThread returns before its thread listens: try again for a while until it accepts.
			MercurySocketBase client = new MercurySocketBase();
			for (int attempt = 1; ; attempt++)
			{
				try { client.Open("127.0.0.1", port, false, false); break; }
				catch (MercuryException) when (attempt < 50) { Thread.Sleep(100); }
			}
			client.AddToSendBuffer("first");
			client.AddToSendBuffer(" order");
			Assert.Equal(15, client.SendBuffer());
			Assert.Equal("first order", Next());

			client.SendData("second");
			Assert.Equal("second", Next());

			byte[] two = new byte[16];
			Framed("one").CopyTo(two, 0);
			Framed("three").CopyTo(two, 7);
			client.Send(two);
			Assert.Equal("one", Next());
			Assert.Equal("three", Next());

			byte[] split = Framed("split message");
			client.Send(split.Take(8).ToArray());
			Thread.Sleep(200);
			client.Send(split.Skip(8).ToArray());
			Assert.Equal("split message", Next());

			// A message that a receive timeout cuts carries on when its rest arrives.
			byte[] resumed = Framed("resumed");
			client.Send(resumed.Take(6).ToArray());
			Thread.Sleep(500);
			client.Send(resumed.Skip(6).ToArray());
			Assert.Equal("resumed", Next());

			// Fewer bytes than a length prefix come back as they are.
			client.Send(Encoding.ASCII.GetBytes("ab"));
			Assert.Equal("ab", Next());

			// Closing in the middle of a message ends the receive.
			client.Send(Framed("cut off").Take(6).ToArray());
			client.Shutdown();
			Assert.False(client.IsConnected());
			Assert.Equal("<closed>", Next());

			listener.StopListening();
			Thread.Sleep(200);
			Assert.Throws<MercuryException>(() => new MercurySocketBase().Open("127.0.0.1", port, false, false));
		}
	}
}
