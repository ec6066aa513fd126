// Stand-in for SQL Server, which cannot run here. It listens on localhost:1433, speaks the TDS
// protocol as the System.Data.SqlClient of Mono uses it (PRELOGIN without encryption, LOGIN7, SQL
// batches, RPC calls and transaction manager requests) and hands every request to PostgreSQL,
// which does the real work. Any login is accepted; the login's catalog names the PostgreSQL
// database. How requests map to PostgreSQL is described in Session.cs.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// STANDIN_PG: the Npgsql connection string without a database; the catalog is added per login.
			string pg = Environment.GetEnvironmentVariable("STANDIN_PG") ?? "Host=/var/run/postgresql;Username=root";
			int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
			var listeners = new List<TcpListener> { new TcpListener(IPAddress.Loopback, port) };
			if (Socket.OSSupportsIPv6)
				listeners.Add(new TcpListener(IPAddress.IPv6Loopback, port));
			foreach (TcpListener listener in listeners)
			{
				listener.Start();
				TcpListener l = listener;
				new Thread(() => Accept(l, pg)) { IsBackground = false }.Start();
			}
			Console.WriteLine("SQL Server stand-in listening on port " + port);
			return 0;
		}

		private static void Accept(TcpListener listener, string pg)
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(() => new Session(client, pg).Run()) { IsBackground = true }.Start();
			}
		}
	}
}
