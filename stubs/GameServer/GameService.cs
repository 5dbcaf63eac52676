// The calls of the game client (src/Ixrelin/Network/IxrelinClient.cs, IxrelinPartyClient.cs,
// IxrelinClientLite.cs), answered from the accounts this server registered and the data it keeps
// for them. It runs no game rules: calls that would change the player's progress answer with the
// save data as it is kept; only what the server itself stores (profile text and the name-entered
// flag, bound accounts, follows, codes, device tokens, cards moved to and from the warehouse, party
// settings and stamps) changes. No scores are ranked. Store receipts are refused, as this machine
// has no store key to check a signature with. It is also the party server: parties (Party.cs) are
// kept in memory, with their members, readiness and stamps, and no battle is run.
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
		private const uint ToWareHouse = 0, WareHouseFavorites = 2;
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
		private readonly Dictionary<int, Party> m_Parties = new Dictionary<int, Party>();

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
						if (type == CommandStringChangeName && SaveData.SetText(account.Save, SaveData.NameOffset, SaveData.NameLength, text))
						{
							SaveData.SetFlag(account.Save, SaveData.UserNameEntered);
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
				case "OpenRegion":
				case "InquireInfomaion":
					w.Bytes(account.Save);
					return;
				case "WareHouse":
					WareHouse(account, r.UI32(), r.UI32Array());
					w.Bytes(account.Save);
					return;
				case "ExecWareHouse":
					w.Bytes(account.WareHouse ?? new byte[SaveData.WareHouseSize]);
					return;
				case "ExecPartyItem":
					PartyItem(account, r);
					w.Bytes(account.PartyItem);
					return;

				case "FindPlayer":
					{
						Account found = FindByPlayerId(r.Str());
						w.Bytes(found == null ? null : OuterPlayer(found, account));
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
					WritePlayers(w, account, account.Following.Select(FindByPlayerId).Where(a => a != null), r.UI32(), r.UI32());
					return;
				case "GetFollowers":
					WritePlayers(w, account, m_State.Accounts.Where(a => a.Following.Contains(account.PlayerId)), r.UI32(), r.UI32());
					return;
				case "GetPlayers":
					WritePlayers(w, account, m_State.Accounts.Where(a => a != account).OrderByDescending(a => a.LastLogin), 0, PlayersListed);
					return;
				case "GetRanking":
					// No scores are ranked here: the caller's own record is unranked (rank 0, no
					// battles, no score) and every other list is empty.
					w.UI32(0).UI32(1).SI64(0).SI64(0).SI64(0).UI32(0).UI32(0).UI32(0).UI32(0).UI32(0);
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
					// The open parties, newest first. The level, element and role filters name
					// quest sheet data this server does not hold, so they are not applied.
					w.Bytes(Party.List(m_Parties.Values.Where(p => p.IsOpen).OrderByDescending(p => p.CreateTime).Take(Party.Listed).ToList()));
					return;
				case "GetRemoteAddress":
					w.Str(m_HostName);
					return;
				case "GetServerAddress":
					// IPAddress.Any is the client's "no such party".
					w.Str(m_Parties.ContainsKey((int)r.SI64()) ? m_HostName : "0.0.0.0");
					return;

				case "CreateParty":
					{
						var party = new Party { Id = NewPartyId(), QuestId = r.Str(), Level = (uint)r.SI64(), CreateTime = Party.Now };
						for (int i = 0; i < Party.Members; ++i)
						{
							party.Roles[i] = (uint)r.SI64();
						}
						party.Comment = r.Str();
						party.Host = Math.Max(0, Array.IndexOf(party.Roles, Party.SlotMy));
						party.Join(party.Host, account, false);
						party.ReadyDecide[party.Host] = 1;
						m_Parties[party.Id] = party;
						w.Bytes(party.Header());
						return;
					}
				case "FindParty":
					{
						Party party;
						m_Parties.TryGetValue((int)r.SI64(), out party);
						w.Bytes(Party.List(party == null ? new Party[0] : new[] { party }));
						return;
					}
				case "JoinParty":
					{
						// The slot, with bit 28 set when the joiner pays stamina.
						Party party = PartyOf(r.SI64());
						int slot = (int)r.SI64(), index = slot & ~(1 << 28);
						if (party.SlotOf(account) < 0 && party.CanJoin(index))
						{
							party.Join(index, account, slot != index);
						}
						w.Bytes(party.Header());
						return;
					}
				case "FixParty":
					{
						// A deck of -1 takes the member's ready back (OK_CANCEL), any other confirms it.
						Party party = PartyOf(r.SI64());
						r.UI64();
						int slot = party.SlotOf(account);
						long deck = r.SI64();
						if (slot >= 0)
						{
							party.ReadyDecide[slot] = deck < 0 ? 2u : 1u;
							party.ReadyPartyTime[slot] = Party.Now;
						}
						w.Bytes(party.Header());
						return;
					}
				case "UpdateParty":
					{
						// The host's ready starts the party.
						Party party = PartyOf(r.SI64());
						r.UI64();
						int slot = party.SlotOf(account);
						long ready = r.SI64();
						uint stamp = r.UI32();
						if (slot >= 0)
						{
							party.Update(slot, stamp);
							if (ready == 1 && slot == party.Host)
							{
								party.ReadyTime = Party.Now;
								party.Step = 1;
							}
						}
						w.Bytes(party.Header());
						return;
					}
				case "LeaveParty":
					{
						Party party = PartyOf(r.SI64());
						int slot = party.SlotOf(account);
						if (slot >= 0)
						{
							party.Leave(slot);
							if (party.Member.All(m => m == null))
							{
								m_Parties.Remove(party.Id);
							}
						}
						w.Bytes(party.Header());
						return;
					}
				case "UpdatePartyBattle":
				case "UpdateSnapPartyBattle":
				case "SnapPartyBattle":
					{
						// Word 0 of the battle words is the party, 1 the snapshot's magic, 17 the
						// member's exit (NetworkManager.execPartyCommand).
						uint[] battle = r.UI32Array();
						byte[] snap = method == "SnapPartyBattle" ? r.Bytes() : null;
						r.UI64();
						uint stamp = r.UI32();
						Party party = PartyOf(battle[0]);
						int slot = party.SlotOf(account);
						if (slot >= 0)
						{
							party.Update(slot, stamp);
							party.Exit[slot] = (byte)battle[17];
							if (snap != null && snap.Length > 0)
							{
								party.Snap = snap;
								party.SnapMagic = battle[1];
								party.SnapTime = Party.Now;
							}
						}
						w.Bytes(method == "UpdatePartyBattle" ? party.Common() : party.CommonAndSnap());
						return;
					}
			}
			throw new ServerError(NotFound, "No such call: " + method);
		}

		/// <summary>
		/// The party, or one without members (the client's "no such party": the host is lost).
		/// </summary>
		private Party PartyOf(long id)
		{
			Party party;
			return m_Parties.TryGetValue((int)id, out party) ? party : new Party();
		}

		private int NewPartyId()
		{
			int id;
			do
			{
				id = RandomNumberGenerator.GetInt32(10000000, 100000000);
			} while (m_Parties.ContainsKey(id));
			return id;
		}

		/// <summary>
		/// The warehouse calls (NetworkManager "ToWareHouse", "FromWareHouse", "WareHouse"): type
		/// 0 moves cards of the card box to the warehouse, 1 back, each given as its local index
		/// + 1 (0: none; a warehouse card's local index is 0x4000 | its record); type 2 sets the
		/// favourite flag of every warehouse card from one bit a card, 16 to a word.
		/// </summary>
		private static void WareHouse(Account account, uint type, uint[] cards)
		{
			if (account.WareHouse == null)
			{
				account.WareHouse = new byte[SaveData.WareHouseSize];
				SaveData.SetFlag(account.Save, SaveData.WareHouseCreated);
			}
			byte[] box = account.Save, house = account.WareHouse;
			for (int i = 0; i < cards.Length; ++i)
			{
				if (type == WareHouseFavorites)
				{
					for (int bit = 0; bit < 16; ++bit)
					{
						int flags = SaveData.WareHouseCardsOffset + (i * 16 + bit) * SaveData.CardSize + SaveData.CardFlags;
						house[flags] = (byte)((cards[i] >> bit & 1) != 0 ? house[flags] | 2 : house[flags] & ~2);
					}
				}
				else if (cards[i] != 0 && !(type == ToWareHouse
					? SaveData.MoveCard(box, SaveData.CardsOffset, (int)cards[i] - 1, house, SaveData.WareHouseCardsOffset, SaveData.WareHouseCardCount)
					: SaveData.MoveCard(house, SaveData.WareHouseCardsOffset, (int)(cards[i] - 1) & 0x3FFF, box, SaveData.CardsOffset, SaveData.CardCount)))
				{
					throw new ServerError(DataConflict, "No such card, or no free place for it");
				}
			}
		}

		/// <summary>
		/// Keeps what the client sends of its party settings (unless the party index is
		/// 0xffffffff: no role info), find filters and stamps in the party item data. The stamp
		/// tables come as 3 rows of 8: six 12-bit words, then two words of their packed top
		/// nibbles, which the form holds back in the words.
		/// </summary>
		private static void PartyItem(Account account, WireReader r)
		{
			byte[] data = account.PartyItem ?? (account.PartyItem = new byte[SaveData.PartyItemSize]);
			SaveData.SetFlag(account.Save, SaveData.PartyItemCreated);
			uint index = r.UI32();
			uint[] roles = r.UI32Array(), levels = r.UI32Array();
			string[] comments = r.StrArray();
			if (index != uint.MaxValue)
			{
				data[SaveData.PartyIndexOffset] = (byte)index;
				for (int i = 0; i < roles.Length; ++i)
				{
					data[SaveData.PartyRoleOffset + i] = (byte)roles[i];
				}
				for (int i = 0; i < levels.Length; ++i)
				{
					data[SaveData.PartyLevelOffset + i] = (byte)levels[i];
				}
				for (int i = 0; i < comments.Length; ++i)
				{
					SaveData.SetText(data, SaveData.PartyCommentOffset + i * SaveData.PartyCommentLength, SaveData.PartyCommentLength, comments[i]);
				}
			}
			BitConverter.GetBytes((ushort)r.UI32()).CopyTo(data, SaveData.FindFilterOffset);
			BitConverter.GetBytes((ushort)r.UI32()).CopyTo(data, SaveData.FindFilterOffset + 2);
			uint[] pages = r.UI32Array();
			for (int i = 0; i < pages.Length; ++i)
			{
				BitConverter.GetBytes((ushort)pages[i]).CopyTo(data, SaveData.StampPageOffset + i * 2);
			}
			foreach (int offset in SaveData.StampInfoOffsets)
			{
				uint[] info = r.UI32Array();
				for (int word = 0; word < 18; ++word)
				{
					int row = word / 6 * 8, k = word % 6;
					uint top = info[row + 6 + k / 3] >> 4 * (k % 3) & 0xF;
					BitConverter.GetBytes((ushort)(info[row + k] & 0xFFF | top << 12)).CopyTo(data, offset + word * 2);
				}
			}
			uint[] table = r.UI32Array();
			for (int i = 0; i < table.Length; ++i)
			{
				BitConverter.GetBytes(table[i]).CopyTo(data, SaveData.StampTableNewOffset + i * 4);
			}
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
			string device = string.Join(" / ", r.Str(), r.Str(), r.Str(), r.Str()), deviceId = r.Str();
			Account account = m_State.Accounts.FirstOrDefault(a => a.UserId == userId);
			if (account == null)
			{
				w.Guid(Guid.Empty);
				return;
			}
			CheckPassword(account, password);
			CountRequest(account);
			account.Device = device;
			// The device that logged in last owns the data: every save answered from now on carries its id.
			SaveData.SetText(account.Save, SaveData.DeviceIdOffset, SaveData.DeviceIdLength, deviceId);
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

		private static void WritePlayers(WireWriter w, Account viewer, IEnumerable<Account> accounts, uint offset, uint count)
		{
			var list = accounts.Skip((int)Math.Min(offset, int.MaxValue)).Take((int)Math.Min(count, int.MaxValue)).ToList();
			w.UI32((uint)list.Count);
			foreach (Account account in list)
			{
				w.Bytes(OuterPlayer(account, viewer));
			}
		}

		/// <summary>
		/// A player as the viewer sees it (src/Ixrelin/Db/DbManager.OuterPlayerDecode.cs, DecodeOuterPlayer,
		/// version 2): id, name, comment, last login, job level, current deck, no decks, no rental
		/// card or fairy, no region, no ranking, and the flags: bit 0 when the viewer follows it.
		/// </summary>
		private static byte[] OuterPlayer(Account account, Account viewer)
		{
			var id = new byte[8];
			Convert.FromHexString(account.PlayerId).CopyTo(id, 0);
			return new WireWriter()
				.UI32(2)
				.Raw(id)
				.Str(SaveData.GetText(account.Save, SaveData.NameOffset, SaveData.NameLength))
				.Str(SaveData.GetText(account.Save, SaveData.CommentOffset, SaveData.CommentLength))
				.SI64(account.LastLogin)
				.UI32(BitConverter.ToUInt16(account.Save, SaveData.JobLevelOffset))
				.UI32(0)
				.UI32(0)
				.UI32(0).UI32(0).UI32(0).UI32(0).Str(string.Empty)
				.UI32(0).UI32(0)
				.UI32(0).UI32(0)
				.UI32(viewer.Following.Contains(account.PlayerId) ? 1u : 0u)
				.ToArray();
		}
	}
}
