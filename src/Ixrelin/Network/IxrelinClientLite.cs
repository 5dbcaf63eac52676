using System;

namespace Ixrelin.Network
{
	/// <summary>
	/// A client for another account than the current one (the account kept in the platform's
	/// cloud state): it logs in on its own and keeps its session to itself, so the current
	/// player's session stays untouched.
	/// </summary>
	public class IxrelinClientLite
	{
		private string m_HostName;
		private int m_Port;
		private bool m_Encrypted;
		private Guid m_SessionId = Guid.Empty;

		public IxrelinClientLite(string hostName, int port, bool encrypted)
		{
			m_HostName = hostName;
			m_Port = port;
			m_Encrypted = encrypted;
		}

		/// <summary>
		/// Returns the session id, or Guid.Empty when the server has no such account.
		/// </summary>
		public Guid Login(Guid userid, Guid password, string deviceName, string graphicsName, string openglVersion, string operatingSystem)
		{
			var req = IxrelinConnection.Request("Login", Guid.Empty);
			req.WriteGuid(userid);
			req.WriteGuid(password);
			req.WriteStr(deviceName);
			req.WriteStr(graphicsName);
			req.WriteStr(openglVersion);
			req.WriteStr(operatingSystem);
			req.WriteStr(NetworkManager.deviceId);
			m_SessionId = new Guid(IxrelinConnection.Call(m_HostName, m_Port, m_Encrypted, 0, req).ReadBytes(16));
			return m_SessionId;
		}

		/// <summary>
		/// Answers with the account's server save data.
		/// </summary>
		public byte[] InquireInfomaion(int identifier, string[] info)
		{
			var req = IxrelinConnection.Request("InquireInfomaion", m_SessionId);
			req.WriteSI64(identifier);
			req.WriteStrArray(info);
			var dec = IxrelinConnection.Call(m_HostName, m_Port, m_Encrypted, 0, req);
			return dec.ReadBytes((int)dec.ReadUI32());
		}
	}
}
