/*
 * Builds party requests that carry the session id, sends each to one fixed address and port, and
 * returns the reply. Login keeps the new session on the instance and also in a static shared by
 * every instance. Once another instance logs in, or ResetSession clears the static, this
 * instance's SessionId getter reads Guid.Empty. Every other call returns the length-prefixed bytes
 * of its reply through CallData.
 */
using System;
using System.Net;

namespace Ixrelin.Network
{
	/// <summary>
	/// Client of the party server that the game server names for a party. It logs in with the
	/// player's user id and password; every party call answers with the party data.
	/// </summary>
	public class IxrelinPartyClient
	{
		private static readonly object s_Lock = new object();
		/// <summary>
		/// Session of the most recent Login by any instance; Guid.Empty at start and after
		/// ResetSession.
		/// </summary>
		private static Guid s_SessionId = Guid.Empty;

		private IPAddress m_Address;
		private int m_Port;
		private bool m_Encrypted;
		private Guid m_SessionId = Guid.Empty;

		public IxrelinPartyClient(IPAddress address, int port, bool encrypted)
		{
			m_Address = address;
			m_Port = port;
			m_Encrypted = encrypted;
		}

		public int ConnectTimeout { get; set; }

		/// <summary>
		/// Reads as Guid.Empty unless it is the session of the last party login, so a session
		/// dropped by ResetSession makes the caller log in again.
		/// </summary>
		public Guid SessionId
		{
			get
			{
				lock (s_Lock)
				{
					// If client A logs in and then client B does, A's field no longer matches the
					// static, so A reads Guid.Empty while B reads its own session.
					return m_SessionId == s_SessionId ? m_SessionId : Guid.Empty;
				}
			}
			// Writes only this instance's field, without the lock; the value reads back only while
			// it equals the last login's session.
			set { m_SessionId = value; }
		}

		public static void ResetSession()
		{
			lock (s_Lock)
			{
				s_SessionId = Guid.Empty;
			}
		}

		public Guid Login(string userId, Guid password)
		{
			var req = Request("PartyLogin");
			req.WriteStr(userId);
			req.WriteGuid(password);
			// The login reply is a bare 16-byte Guid, without the length prefix CallData reads;
			// the static is updated before the instance field.
			var session = new Guid(Call(req).ReadBytes(16));
			lock (s_Lock)
			{
				s_SessionId = session;
			}
			m_SessionId = session;
			return session;
		}

		public byte[] CreateParty(string questId, int lowLevel, int role0, int role1, int role2, int role3, string comment)
		{
			var req = Request("CreateParty");
			req.WriteStr(questId);
			// Each int is sent widened to a signed 64-bit value.
			req.WriteSI64(lowLevel);
			req.WriteSI64(role0);
			req.WriteSI64(role1);
			req.WriteSI64(role2);
			req.WriteSI64(role3);
			req.WriteStr(comment);
			return CallData(req);
		}

		public byte[] LeaveParty(int partyId, ulong userId)
		{
			var req = Request("LeaveParty");
			req.WriteSI64(partyId);
			req.WriteUI64(userId);
			return CallData(req);
		}

		public byte[] UpdateParty(int partyId, ulong userId, int ready, uint stampId)
		{
			var req = Request("UpdateParty");
			req.WriteSI64(partyId);
			req.WriteUI64(userId);
			req.WriteSI64(ready);
			req.WriteUI32(stampId);
			return CallData(req);
		}

		public byte[] FindParty(int partyId, int role)
		{
			var req = Request("FindParty");
			req.WriteSI64(partyId);
			req.WriteSI64(role);
			return CallData(req);
		}

		public byte[] JoinParty(int partyId, int slot, int role)
		{
			var req = Request("JoinParty");
			req.WriteSI64(partyId);
			req.WriteSI64(slot);
			req.WriteSI64(role);
			return CallData(req);
		}

		public byte[] FixParty(int partyId, ulong userId, int deck)
		{
			var req = Request("FixParty");
			req.WriteSI64(partyId);
			req.WriteUI64(userId);
			req.WriteSI64(deck);
			return CallData(req);
		}

		public byte[] UpdatePartyBattle(uint[] battle, ulong userId, uint stampId)
		{
			var req = Request("UpdatePartyBattle");
			req.WriteUI32Array(battle);
			req.WriteUI64(userId);
			req.WriteUI32(stampId);
			return CallData(req);
		}

		public byte[] UpdateSnapPartyBattle(uint[] battle, ulong userId, uint stampId)
		{
			var req = Request("UpdateSnapPartyBattle");
			req.WriteUI32Array(battle);
			req.WriteUI64(userId);
			req.WriteUI32(stampId);
			return CallData(req);
		}

		public byte[] SnapPartyBattle(uint[] battle, byte[] snap, ulong userId, uint stampId)
		{
			var req = Request("SnapPartyBattle");
			req.WriteUI32Array(battle);
			req.WriteBytes(snap);
			req.WriteUI64(userId);
			req.WriteUI32(stampId);
			return CallData(req);
		}

		private IxrelinEncoder Request(string method)
		{
			// Sends the field itself, not the SessionId getter, so a session dropped by
			// ResetSession still goes out.
			return IxrelinConnection.Request(method, m_SessionId);
		}

		private IxrelinDecoder Call(IxrelinEncoder request)
		{
			return IxrelinConnection.Call(m_Address.ToString(), m_Port, m_Encrypted, ConnectTimeout, request);
		}

		private byte[] CallData(IxrelinEncoder request)
		{
			var dec = Call(request);
			// Replies carry a 32-bit length and then the data; a prefix of 40 reads the next 40
			// bytes.
			return dec.ReadBytes((int)dec.ReadUI32());
		}
	}
}
