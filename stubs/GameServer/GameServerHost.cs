// The stand-in of the game's server, started in-process by the Player and by tests. It listens on
// 127.0.0.1 only: the game-server protocol on one port, the asset and info files (HTTP) on another.
//   using (var server = GameServerHost.Start("gamedata/server", 18443, 18080, stateFile)) { ... }
// Port 0 picks a free port (see GamePort, HttpPort). With a state file, accounts and their data
// are kept between runs, and so is the RSA key pair of the handshake, made on the first start; the
// client is given its modulus (RsaModulus) through its settings.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace GameServer
{
	public sealed class GameServerHost : IDisposable
	{
		private readonly TcpListener m_GameListener;
		private readonly TcpListener m_HttpListener;
		private readonly GameService m_Service;
		private readonly FileServer m_Files;
		private readonly RSA m_Key = RSA.Create(1024);
		private volatile bool m_Stopped;

		public int GamePort { get; private set; }
		public int HttpPort { get; private set; }
		/// <summary>The modulus of the handshake key, base64: the client's game_server_rsa_modulus setting.</summary>
		public string RsaModulus { get { return Convert.ToBase64String(m_Key.ExportParameters(false).Modulus); } }

		/// <summary>
		/// dataDir: the folder served over HTTP (gamedata/server). statePath: the file accounts
		/// are kept in, or null to keep them in memory only. requestsPerMinute: the most requests
		/// one account may make within a minute before the server answers Restricted (0: no limit).
		/// </summary>
		public static GameServerHost Start(string dataDir, int gamePort = 0, int httpPort = 0, string statePath = null, int requestsPerMinute = 600)
		{
			return new GameServerHost(dataDir, gamePort, httpPort, statePath, requestsPerMinute);
		}

		private GameServerHost(string dataDir, int gamePort, int httpPort, string statePath, int requestsPerMinute)
		{
			m_Service = new GameService(statePath, IPAddress.Loopback.ToString(), requestsPerMinute);
			if (m_Service.State.RsaKey == null)
			{
				m_Service.State.RsaKey = Convert.ToBase64String(m_Key.ExportRSAPrivateKey());
				m_Service.State.Store(statePath);
			}
			m_Key.ImportRSAPrivateKey(Convert.FromBase64String(m_Service.State.RsaKey), out _);
			m_Files = new FileServer(dataDir);
			m_GameListener = new TcpListener(IPAddress.Loopback, gamePort);
			m_HttpListener = new TcpListener(IPAddress.Loopback, httpPort);
			m_GameListener.Start();
			m_HttpListener.Start();
			GamePort = ((IPEndPoint)m_GameListener.LocalEndpoint).Port;
			HttpPort = ((IPEndPoint)m_HttpListener.LocalEndpoint).Port;
			StartThread(() => Accept(m_GameListener, ServeGame));
			StartThread(() => Accept(m_HttpListener, m_Files.Serve));
		}

		public void Dispose()
		{
			m_Stopped = true;
			m_GameListener.Stop();
			m_HttpListener.Stop();
		}

		private void Accept(TcpListener listener, Action<TcpClient> serve)
		{
			while (!m_Stopped)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				StartThread(() =>
				{
					try
					{
						serve(client);
					}
					catch (IOException)
					{
						// the client went away or the connection cannot go on
					}
				});
			}
		}

		private void ServeGame(TcpClient client)
		{
			using (client)
			{
				var connection = new RecordConnection(client.GetStream(), m_Key);
				byte[] request;
				while ((request = connection.ReadMessage()) != null)
				{
					connection.WriteMessage(m_Service.Handle(request));
				}
			}
		}

		private static void StartThread(ThreadStart start)
		{
			new Thread(start) { IsBackground = true }.Start();
		}
	}
}
