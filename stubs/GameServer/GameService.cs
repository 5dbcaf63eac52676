// The calls of the game client (src/Ixrelin/Network/IxrelinClient.cs, IxrelinPartyClient.cs,
// IxrelinClientLite.cs), answered from the accounts this server registered and the data it keeps
// for them. It runs no game rules: calls that would change the player's progress answer with the
// save data as it is kept; only what the server itself stores (profile text, bound accounts,
// follows, codes, device tokens) changes. Store receipts are refused, as this machine has no store
// key to check a signature with, and there is no party server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace GameServer
{
	internal sealed class GameService
	{
		// Values of the client's Ixrelin.Network.ErrorCode.
		private const uint MiscError = 1, DataConflict = 3, NotFound = 4, BadSignature = 5, Restricted = 6;
		private const uint CommandStringChangeName = 0, CommandStringBindAccount = 3;
		private const int PlayersListed = 20;

		private sealed class ServerError : Exception
		{
			public readonly uint Code;
			public ServerError(uint code, string message) : base(message) { Code = code; }
		}

		private readonly object m_Lock = new object();
		private readonly StoredState m_State;
		private readonly string m_StatePath;
		private readonly string m_HostName;
		private readonly int m_RequestsPerMinute;
		private readonly Dictionary<Guid, Guid> m_Sessions = new Dictionary<Guid, Guid>();
		private readonly Dictionary<Guid, Queue<DateTime>> m_Requests = new Dictionary<Guid, Queue<DateTime>>();

		/// <summary>What this server keeps; its host keeps the handshake key there too.</summary>
		internal StoredState State { get { return m_State; } }

		public GameService(string statePath, string hostName, int requestsPerMinute)
		{
			m_StatePath = statePath;
			m_State = StoredState.Load(statePath);
			m_HostName = hostName;
			m_RequestsPerMinute = requestsPerMinute;
		}

		public byte[] Handle(byte[] request)
		{
			lock (m_Lock)
			{
				try
				{
					var r = new WireReader(request);
					string method = r.Str();
					Guid session = r.Guid();
					var w = new WireWriter().UI32(0);
					Dispatch(method, session, r, w);
					m_State.Store(m_StatePath);
					return w.ToArray();
				}
				catch (ServerError e)
				{
					return new WireWriter().UI32(e.Code).Str(e.Message).ToArray();
				}
				catch (Exception e)
				{
					// a request the server cannot read
					return new WireWriter().UI32(MiscError).Str(e.Message).ToArray();
				}
			}
		}

		private void Dispatch(string method, Guid session, WireReader r, WireWriter w)
		{
			switch (method)
			{
				case "Register": Register(r, w); return;
				case "Login": Login(r, w); return;
				case "PartyLogin": PartyLogin(r, w); return;
				case "RestoreSecret": RestoreSecret(r, w); return;
				case "CreatePresentCode":
					{
						string id = NewCode(8);
						m_State.PresentCodes[id] = r.Str();
						w.Str(id);
						return;
					}
			}

			Account account = SessionAccount(session);
			switch (method)
			{
				case "CreateSecretCode":
					{
						string code = NewCode(16);
						foreach (var old in m_State.SecretCodes.Where(p => p.Value == account.UserId).Select(p => p.Key).ToList())
						{
							m_State.SecretCodes.Remove(old);
						}
						m_State.SecretCodes[code] = account.UserId;
						w.Str(code);
						return;
					}
				case "AddDeviceToken":
					{
						string token = Convert.ToHexString(r.Bytes());
						if (!account.DeviceTokens.Contains(token))
						{
							account.DeviceTokens.Add(token);
						}
						return;
					}
				case "RemoveDeviceToken":
					account.DeviceTokens.Remove(Convert.ToHexString(r.Bytes()));
					return;

				case "SetProfile":
					{
						string name = r.Str(), comment = r.Str();
						// The new texts are kept only when they fit; the client compares them with
						// what the save data then holds.
						SaveData.SetText(account.Save, SaveData.NameOffset, SaveData.NameLength, name);
						SaveData.SetText(account.Save, SaveData.CommentOffset, SaveData.CommentLength, comment);
						w.Bytes(account.Save);
						return;
					}
				case "CommandString":
					{
						uint type = r.UI32();
						r.SI64();
						string text = r.Str();
						if (type == CommandStringChangeName)
						{
							SaveData.SetText(account.Save, SaveData.NameOffset, SaveData.NameLength, text);
						}
						else if (type == CommandStringBindAccount && text.Length == SaveData.BindAccountLength * 2)
						{
							Convert.FromHexString(text).CopyTo(account.Save, SaveData.BindAccountOffset);
						}
						w.Bytes(account.Save);
						return;
					}
				case "MagicStoneAndroid":
					throw new ServerError(BadSignature, "The purchase receipt cannot be verified");
				case "StartAction":
				case "EndAction":
				case "Command":
				case "CardDeck":
				case "CardSale":
				case "ComposeCard":
				case "EvolveCard":
				case "AutoSaleCard":
				case "WareHouse":
				case "OpenRegion":
				case "InquireInfomaion":
					w.Bytes(account.Save);
					return;
				case "ExecWareHouse":
					w.Bytes(account.WareHouse);
					return;
				case "ExecPartyItem":
					w.Bytes(account.PartyItem);
					return;

				case "FindPlayer":
					{
						Account found = FindByPlayerId(r.Str());
						w.Bytes(found == null ? null : OuterPlayer(found));
						return;
					}
				case "Follow":
					{
						Account found = FindByPlayerId(r.Str());
						if (found == null)
						{
							throw new ServerError(NotFound, "No such player");
						}
						if (!account.Following.Contains(found.PlayerId))
						{
							account.Following.Add(found.PlayerId);
						}
						return;
					}
				case "Unfollow":
					account.Following.Remove(r.Str());
					return;
				case "GetFollowing":
					WritePlayers(w, account.Following.Select(FindByPlayerId).Where(a => a != null), r.UI32(), r.UI32());
					return;
				case "GetFollowers":
					WritePlayers(w, m_State.Accounts.Where(a => a.Following.Contains(account.PlayerId)), r.UI32(), r.UI32());
					return;
				case "GetPlayers":
					WritePlayers(w, m_State.Accounts.Where(a => a != account).OrderByDescending(a => a.LastLogin), 0, PlayersListed);
					return;
				case "GetRanking":
					// No scores are ranked here: every list of the ranking is empty.
					w.UI32(0).UI32(0).UI32(0).UI32(0).UI32(0).UI32(0).UI32(0);
					return;
				case "GetCounterValues":
					{
						string[] names = r.StrArray();
						w.UI32((uint)names.Length);
						foreach (string name in names)
						{
							long value;
							m_State.Counters.TryGetValue(name, out value);
							w.SI64(value);
						}
						return;
					}

				case "BindFacebookUser":
					account.FacebookId = r.Str();
					return;
				case "UpdateFacebookFriends":
					account.FacebookFriends = r.StrArray().ToList();
					return;
				case "FindFacebookUser":
					{
						string facebookId = r.Str();
						Account found = m_State.Accounts.FirstOrDefault(a => facebookId.Length > 0 && a.FacebookId == facebookId);
						w.Str(found == null ? string.Empty : found.PlayerId);
						return;
					}
				case "FindFacebookUserFacebookId":
					{
						Account found = FindByPlayerId(r.Str());
						w.Str(found == null ? string.Empty : found.FacebookId);
						return;
					}

				case "FindHost":
					// The party search list (src/Ixrelin/Party/FindPartyIdList.cs): a count and six
					// ids in 160 bytes. No party is open here.
					w.Bytes(new byte[160]);
					return;
				case "GetRemoteAddress":
					w.Str(m_HostName);
					return;
				case "GetServerAddress":
					// IPAddress.Any is the client's "no such party".
					w.Str("0.0.0.0");
					return;
			}
			throw new ServerError(NotFound, "No party server on this machine: " + method);
		}

		private void Register(WireReader r, WireWriter w)
		{
			Guid userId = r.Guid(), password = r.Guid();
			string device = string.Join(" / ", r.Str(), r.Str(), r.Str(), r.Str());
			Account account = m_State.Accounts.FirstOrDefault(a => a.UserId == userId);
			if (account == null)
			{
				var playerId = NewPlayerId();
				account = new Account
				{
					UserId = userId,
					Password = password,
					PlayerId = Convert.ToHexString(playerId).ToLowerInvariant(),
					Save = SaveData.New(playerId),
					Device = device,
				};
				m_State.Accounts.Add(account);
			}
			else if (account.Password != password)
			{
				throw new ServerError(DataConflict, "The account is registered with another password");
			}
			w.Str(m_HostName);
		}

		private void Login(WireReader r, WireWriter w)
		{
			Guid userId = r.Guid(), password = r.Guid();
			string device = string.Join(" / ", r.Str(), r.Str(), r.Str(), r.Str());
			Account account = m_State.Accounts.FirstOrDefault(a => a.UserId == userId);
			if (account == null)
			{
				w.Guid(Guid.Empty);
				return;
			}
			CheckPassword(account, password);
			CountRequest(account);
			account.Device = device;
			account.LastLogin = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			w.Guid(NewSession(account));
		}

		private void PartyLogin(WireReader r, WireWriter w)
		{
			Account account = FindByPlayerId(r.Str());
			if (account == null)
			{
				throw new ServerError(NotFound, "No such player");
			}
			CheckPassword(account, r.Guid());
			w.Guid(NewSession(account));
		}

		private void RestoreSecret(WireReader r, WireWriter w)
		{
			Guid userId;
			if (!m_State.SecretCodes.TryGetValue(r.Str(), out userId))
			{
				throw new ServerError(NotFound, "Unknown code");
			}
			Account account = m_State.Accounts.First(a => a.UserId == userId);
			w.Guid(account.UserId).Guid(account.Password).Str(m_HostName);
		}

		private static void CheckPassword(Account account, Guid password)
		{
			if (account.Password != password)
			{
				throw new ServerError(BadSignature, "Wrong password");
			}
		}

		private Guid NewSession(Account account)
		{
			Guid session = Guid.NewGuid();
			m_Sessions[session] = account.UserId;
			return session;
		}

		private Account SessionAccount(Guid session)
		{
			Guid userId;
			if (!m_Sessions.TryGetValue(session, out userId))
			{
				throw new ServerError(MiscError, "No such session");
			}
			Account account = m_State.Accounts.First(a => a.UserId == userId);
			CountRequest(account);
			return account;
		}

		/// <summary>
		/// At most m_RequestsPerMinute requests of one account within a minute (0: no limit).
		/// </summary>
		private void CountRequest(Account account)
		{
			if (m_RequestsPerMinute <= 0)
			{
				return;
			}
			Queue<DateTime> times;
			if (!m_Requests.TryGetValue(account.UserId, out times))
			{
				m_Requests[account.UserId] = times = new Queue<DateTime>();
			}
			DateTime now = DateTime.UtcNow;
			while (times.Count > 0 && now - times.Peek() >= TimeSpan.FromMinutes(1))
			{
				times.Dequeue();
			}
			if (times.Count >= m_RequestsPerMinute)
			{
				throw new ServerError(Restricted, "Too many requests: at most " + m_RequestsPerMinute + " a minute");
			}
			times.Enqueue(now);
		}

		private Account FindByPlayerId(string playerId)
		{
			return m_State.Accounts.FirstOrDefault(a => string.Equals(a.PlayerId, playerId, StringComparison.OrdinalIgnoreCase));
		}

		private byte[] NewPlayerId()
		{
			var id = new byte[6];
			do
			{
				RandomNumberGenerator.Fill(id);
			} while (FindByPlayerId(Convert.ToHexString(id)) != null);
			return id;
		}

		private static string NewCode(int length)
		{
			return RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", length);
		}

		private static void WritePlayers(WireWriter w, IEnumerable<Account> accounts, uint offset, uint count)
		{
			var list = accounts.Skip((int)Math.Min(offset, int.MaxValue)).Take((int)Math.Min(count, int.MaxValue)).ToList();
			w.UI32((uint)list.Count);
			foreach (Account account in list)
			{
				w.Bytes(OuterPlayer(account));
			}
		}

		/// <summary>
		/// A player as other players see it (src/Ixrelin/Db/DbManager.4.cs, DecodeOuterPlayer,
		/// version 0): id, name, comment, last login, job level, current deck, no decks.
		/// </summary>
		private static byte[] OuterPlayer(Account account)
		{
			var id = new byte[8];
			Convert.FromHexString(account.PlayerId).CopyTo(id, 0);
			return new WireWriter()
				.UI32(0)
				.Raw(id)
				.Str(SaveData.GetText(account.Save, SaveData.NameOffset, SaveData.NameLength))
				.Str(SaveData.GetText(account.Save, SaveData.CommentOffset, SaveData.CommentLength))
				.SI64(account.LastLogin)
				.UI32(BitConverter.ToUInt16(account.Save, SaveData.JobLevelOffset))
				.UI32(0)
				.UI32(0)
				.ToArray();
		}
	}
}
