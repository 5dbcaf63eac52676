using System;

namespace Ixrelin.Network
{
	/// <summary>
	/// Where the game server is: the "host:port" setting (SystemConfig game_server), and whether
	/// the client runs against the product or the staging server.
	/// </summary>
	public static class IxrelinClientUtil
	{
		private const int EncryptedPort = 443;
		private const int PlainPort = 80;

		private static bool s_IsStgMode = false;

		public static bool IsStgMode
		{
			get { return s_IsStgMode; }
		}

		public static void ServerProductMode()
		{
			s_IsStgMode = false;
		}

		public static void ServerStgMode()
		{
			s_IsStgMode = true;
		}

		/// <summary>
		/// The host part of the game server setting; every account is served by that host. Null
		/// when no game server is set, so no connection can be made.
		/// </summary>
		public static string GetHostName(string gameServer, Guid userid)
		{
			if (string.IsNullOrEmpty(gameServer))
			{
				return null;
			}
			int colon = gameServer.LastIndexOf(':');
			return colon < 0 ? gameServer : gameServer.Substring(0, colon);
		}

		/// <summary>
		/// The port of the game server setting, else the default port of the connection kind.
		/// </summary>
		public static int GetPort(string gameServer, bool encrypted)
		{
			if (!string.IsNullOrEmpty(gameServer))
			{
				int colon = gameServer.LastIndexOf(':');
				if (colon >= 0)
				{
					return int.Parse(gameServer.Substring(colon + 1));
				}
			}
			return encrypted ? EncryptedPort : PlainPort;
		}

		/// <summary>
		/// A user id as players type it: 12 hexadecimal digits (the 6-byte id of the save data).
		/// Anything else throws FormatException.
		/// </summary>
		public static byte[] EncodeUserId(string userId)
		{
			if (userId == null || userId.Length != 12)
			{
				throw new FormatException("A user id has 12 hexadecimal digits");
			}
			return Convert.FromHexString(userId);
		}
	}
}
