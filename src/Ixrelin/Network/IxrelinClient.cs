/*
 * Wraps each game server method in one request. Request starts the message with the method name
 * and this client's SessionId, the method writes its arguments in the order the server reads them,
 * and Call sends it over a new IxrelinConnection, which returns a decoder positioned at the result
 * fields. State-changing calls read their answer through CallSaveData as one length-prefixed block
 * of save data. The account, the last login's session and the device info live in static fields
 * under s_Lock and are shared by every instance. SetDeviceInfo must run before Register, and Login
 * must run before calls that need a session.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Ixrelin.Network
{
	/// <summary>
	/// The game server client. Each call is one request on its own connection (IxrelinConnection);
	/// calls that change the player's state answer with the server save data. The account and
	/// the session of the last login are kept for the whole process.
	/// </summary>
	public class IxrelinClient : IDisposable
	{
		/// <summary>
		/// An enemy that ran away during an action; EndAction reports them so that their rewards
		/// are not granted.
		/// </summary>
		public class AwayParam
		{
			public int actionIndex;		///< アクションのインデックス
			public int enemyIndex;		///< 敵のエントリーインデックス

			/// <summary>
			/// One list shared by every caller. The getter returns this instance itself and takes
			/// no lock, so adding to or clearing it changes what every later caller sees, including
			/// what is passed on to EndAction.
			/// </summary>
			private static List<AwayParam> s_CurrentList = new List<AwayParam>();

			public static List<AwayParam> GetCurrentAwayParamList()
			{
				return s_CurrentList;
			}
		}

		/// <summary>
		/// Guards all the static fields below, because any instance and the static accessors read
		/// and write them.
		/// </summary>
		private static readonly object s_Lock = new object();
		private static Guid s_UserId = Guid.Empty;
		private static Guid s_Password = Guid.Empty;
		/// <summary>
		/// The last login's session. Each new client copies it once in its constructor, so a later
		/// Login or ResetSession does not change clients that already exist.
		/// </summary>
		private static Guid s_SessionId = Guid.Empty;
		/// <summary>
		/// These default to empty strings, so Register sends empty device info if SetDeviceInfo has
		/// not run.
		/// </summary>
		private static string s_DeviceName = string.Empty;
		private static string s_GraphicsName = string.Empty;
		private static string s_OpenGLVersion = string.Empty;
		private static string s_OperatingSystem = string.Empty;

		private string m_HostName;
		private int m_Port;
		private bool m_Encrypted;

		/// <summary>
		/// A client created before any Login starts with Guid.Empty as its session unless SessionId
		/// is assigned.
		/// </summary>
		public IxrelinClient(string hostName, int port, bool encrypted)
		{
			m_HostName = hostName;
			m_Port = port;
			m_Encrypted = encrypted;
			lock (s_Lock)
			{
				SessionId = s_SessionId;
			}
		}

		/// <summary>
		/// Milliseconds that IxrelinConnection.Call waits for the TCP connect. The default of 0, or
		/// any value of 0 or less, waits without limit.
		/// </summary>
		public int ConnectTimeout { get; set; }

		/// <summary>
		/// Read by Request each time a request is built, so changing it affects only requests built
		/// afterwards.
		/// </summary>
		public Guid SessionId { get; set; }

		/// <summary>
		/// The host this client talks to; Register replaces it with the host the server keeps the
		/// account on.
		/// </summary>
		public string HostName
		{
			get { return m_HostName; }
		}

		public void Dispose()
		{
			// Every call closes its own connection, so nothing is left open here.
		}

		#region Session

		public static void SetDeviceInfo(string deviceName, string graphicsName, string openglVersion, string operatingSystem)
		{
			lock (s_Lock)
			{
				s_DeviceName = deviceName;
				s_GraphicsName = graphicsName;
				s_OpenGLVersion = openglVersion;
				s_OperatingSystem = operatingSystem;
			}
		}

		/// <summary>
		/// Forgets the session of the last login, so later clients start without one.
		/// </summary>
		public static void ResetSession()
		{
			lock (s_Lock)
			{
				s_SessionId = Guid.Empty;
			}
		}

		public static Guid GetUserId()
		{
			lock (s_Lock)
			{
				return s_UserId;
			}
		}

		public static Guid GetPassword()
		{
			lock (s_Lock)
			{
				return s_Password;
			}
		}

		/// <summary>
		/// The reply's string replaces m_HostName, so later calls on this instance go to that host.
		/// The credentials are stored only after Call returns, so a failed call leaves the shared
		/// account unchanged.
		/// </summary>
		public void Register(Guid userid, Guid password)
		{
			var req = Request("Register");
			req.WriteGuid(userid);
			req.WriteGuid(password);
			// The lock covers all four reads, so a concurrent SetDeviceInfo cannot mix old and new
			// device strings in one request.
			lock (s_Lock)
			{
				req.WriteStr(s_DeviceName);
				req.WriteStr(s_GraphicsName);
				req.WriteStr(s_OpenGLVersion);
				req.WriteStr(s_OperatingSystem);
			}
			var dec = Call(req);
			m_HostName = dec.ReadStr();
			lock (s_Lock)
			{
				s_UserId = userid;
				s_Password = password;
			}
		}

		/// <summary>
		/// Returns the new session id, or Guid.Empty when the server has no such account.
		/// </summary>
		public Guid Login(Guid userid, Guid password, string deviceName, string graphicsName, string openglVersion, string operatingSystem)
		{
			var req = Request("Login");
			req.WriteGuid(userid);
			req.WriteGuid(password);
			req.WriteStr(deviceName);
			req.WriteStr(graphicsName);
			req.WriteStr(openglVersion);
			req.WriteStr(operatingSystem);
			// Unlike Register, which uses the stored device info, Login sends the strings passed
			// to it plus NetworkManager.deviceId.
			req.WriteStr(NetworkManager.deviceId);
			var session = ReadGuid(Call(req));
			// Both this instance's session and the shared one are set, so clients constructed
			// later also send it.
			SessionId = session;
			lock (s_Lock)
			{
				s_UserId = userid;
				s_Password = password;
				s_SessionId = session;
			}
			return session;
		}

		public string CreateSecretCode()
		{
			return Call(Request("CreateSecretCode")).ReadStr();
		}

		/// <summary>
		/// The restored account is only returned. It is not written to the shared fields; that
		/// happens when it is later passed to Register or Login.
		/// </summary>
		public AccountData RestoreSecret(string secretCode)
		{
			var req = Request("RestoreSecret");
			req.WriteStr(secretCode);
			var dec = Call(req);
			var account = new AccountData();
			account.userid = ReadGuid(dec);
			account.password = ReadGuid(dec);
			account.hostname = dec.ReadStr();
			return account;
		}

		public void AddDeviceToken(byte[] deviceToken)
		{
			var req = Request("AddDeviceToken");
			req.WriteBytes(deviceToken);
			Call(req);
		}

		public void RemoveDeviceToken(byte[] deviceToken)
		{
			var req = Request("RemoveDeviceToken");
			req.WriteBytes(deviceToken);
			Call(req);
		}

		#endregion

		#region Actions and commands (answer with the server save data)

		/// <summary>
		/// The server reads the arguments by position, so the write order here is the protocol. The
		/// int arguments go through WriteSI64 as zigzag varints, and a null supportUserId is sent
		/// as an empty string.
		/// </summary>
		public byte[] StartAction(uint actionType, uint gadgetTargetId, uint telepoTargetId, uint colosseumEntry, string supportUserId, int deck, int supportCardId, int supportCardLevel, uint storyLevel, uint jumpFlag, uint specificJob)
		{
			var req = Request("StartAction");
			req.WriteUI32(actionType);
			req.WriteUI32(gadgetTargetId);
			req.WriteUI32(telepoTargetId);
			req.WriteUI32(colosseumEntry);
			req.WriteStr(supportUserId);
			req.WriteSI64(deck);
			req.WriteSI64(supportCardId);
			req.WriteSI64(supportCardLevel);
			req.WriteUI32(storyLevel);
			req.WriteUI32(jumpFlag);
			req.WriteUI32(specificJob);
			return CallSaveData(req);
		}

		public byte[] EndAction(uint sequenceId, int result, uint[] score, uint[] ability, List<AwayParam> awayParams, uint actionProcessJumpFlag, bool isHost, bool payStamina)
		{
			var req = Request("EndAction");
			req.WriteUI32(sequenceId);
			req.WriteSI64(result);
			req.WriteUI32Array(score);
			req.WriteUI32Array(ability);
			// A count is written even for a null list, so the fields after it stay in place. For
			// example, two entries send 2 and then actionIndex and enemyIndex for each, four
			// varints in all.
			req.WriteUI32(awayParams == null ? 0u : (uint)awayParams.Count);
			if (awayParams != null)
			{
				foreach (var away in awayParams)
				{
					req.WriteSI64(away.actionIndex);
					req.WriteSI64(away.enemyIndex);
				}
			}
			req.WriteUI32(actionProcessJumpFlag);
			req.WriteBool(isHost);
			req.WriteBool(payStamina);
			return CallSaveData(req);
		}

		public byte[] Command(CommandType type, int arg1, int arg2)
		{
			var req = Request("Command");
			req.WriteUI32((uint)type);
			req.WriteSI64(arg1);
			req.WriteSI64(arg2);
			return CallSaveData(req);
		}

		public byte[] CommandString(CommandStringType type, int arg, string text)
		{
			var req = Request("CommandString");
			req.WriteUI32((uint)type);
			req.WriteSI64(arg);
			req.WriteStr(text);
			return CallSaveData(req);
		}

		public byte[] CardDeck(ushort[] collection)
		{
			var req = Request("CardDeck");
			req.WriteUI16Array(collection);
			return CallSaveData(req);
		}

		public byte[] CardSale(ushort[] collection)
		{
			var req = Request("CardSale");
			req.WriteUI16Array(collection);
			return CallSaveData(req);
		}

		public byte[] ComposeCard(ushort[] collection, string bonus)
		{
			var req = Request("ComposeCard");
			req.WriteUI16Array(collection);
			req.WriteStr(bonus);
			return CallSaveData(req);
		}

		public byte[] EvolveCard(ushort[] collection)
		{
			var req = Request("EvolveCard");
			req.WriteUI16Array(collection);
			return CallSaveData(req);
		}

		public byte[] AutoSaleCard(uint[] exclusion, ushort[] filter)
		{
			var req = Request("AutoSaleCard");
			req.WriteUI32Array(exclusion);
			req.WriteUI16Array(filter);
			return CallSaveData(req);
		}

		public byte[] WareHouse(uint type, ushort[] collection)
		{
			var req = Request("WareHouse");
			req.WriteUI32(type);
			req.WriteUI16Array(collection);
			return CallSaveData(req);
		}

		public byte[] OpenRegion(uint[] regions)
		{
			var req = Request("OpenRegion");
			req.WriteUI32Array(regions);
			return CallSaveData(req);
		}

		/// <summary>
		/// Sends price 0 and an empty currency code through the full overload.
		/// </summary>
		public byte[] MagicStoneAndroid(string purchaseData, string signature)
		{
			return MagicStoneAndroid(purchaseData, signature, 0, string.Empty);
		}

		public byte[] MagicStoneAndroid(string purchaseData, string signature, decimal price, string currencyCode)
		{
			var req = Request("MagicStoneAndroid");
			req.WriteStr(purchaseData);
			req.WriteStr(signature);
			// The invariant culture keeps the decimal point fixed. For example, 1.99m is sent as
			// "1.99" even where the current culture would write "1,99".
			req.WriteStr(price.ToString(System.Globalization.CultureInfo.InvariantCulture));
			req.WriteStr(currencyCode);
			return CallSaveData(req);
		}

		public byte[] SetProfile(string name, string comment, string fairy, uint rentalCard)
		{
			var req = Request("SetProfile");
			req.WriteStr(name);
			req.WriteStr(comment);
			req.WriteStr(fairy);
			req.WriteUI32(rentalCard);
			return CallSaveData(req);
		}

		public byte[] InquireInfomaion(int identifier, string[] info)
		{
			var req = Request("InquireInfomaion");
			req.WriteSI64(identifier);
			req.WriteStrArray(info);
			return CallSaveData(req);
		}

		public byte[] ExecWareHouse()
		{
			return CallSaveData(Request("ExecWareHouse"));
		}

		public byte[] ExecPartyItem(uint partyIndex, uint[,] partyRole, uint[] partyLevel, string[] partyComment, uint findLevelFilter, uint findElementFilter,
			uint stampPage1, uint stampPage2, uint stampPage3, uint stampPage4, uint stampPage5,
			uint[,] stampInfo, uint[,] stampInfo2, uint[,] stampInfo3, uint[,] stampInfo4, uint[] stampTableNew)
		{
			var req = Request("ExecPartyItem");
			req.WriteUI32(partyIndex);
			WriteTable(req, partyRole);
			req.WriteUI32Array(partyLevel);
			req.WriteStrArray(partyComment);
			req.WriteUI32(findLevelFilter);
			req.WriteUI32(findElementFilter);
			// The five page numbers go as one array with a count of 5, not as five separate
			// fields.
			req.WriteUI32Array(new uint[] { stampPage1, stampPage2, stampPage3, stampPage4, stampPage5 });
			WriteTable(req, stampInfo);
			WriteTable(req, stampInfo2);
			WriteTable(req, stampInfo3);
			WriteTable(req, stampInfo4);
			req.WriteUI32Array(stampTableNew);
			return CallSaveData(req);
		}

		#endregion

		#region Codes, players, rankings, counters

		public string CreatePresentCode(string code)
		{
			var req = Request("CreatePresentCode");
			req.WriteStr(code);
			return Call(req).ReadStr();
		}

		/// <summary>
		/// Returns the player's data, or null when no player has that id.
		/// </summary>
		public byte[] FindPlayer(string userId)
		{
			var req = Request("FindPlayer");
			req.WriteStr(userId);
			var dec = Call(req);
			// The data is length-prefixed. A length of 0 reads an empty array, which is turned
			// into null to mean no player.
			var data = dec.ReadBytes((int)dec.ReadUI32());
			return data.Length == 0 ? null : data;
		}

		public void Follow(string userId)
		{
			var req = Request("Follow");
			req.WriteStr(userId);
			Call(req);
		}

		public void Unfollow(string userId)
		{
			var req = Request("Unfollow");
			req.WriteStr(userId);
			Call(req);
		}

		public List<byte[]> GetFollowing(uint offset, uint count)
		{
			var req = Request("GetFollowing");
			req.WriteUI32(offset);
			req.WriteUI32(count);
			return ReadPlayers(Call(req));
		}

		public List<byte[]> GetFollowers(uint offset, uint count)
		{
			var req = Request("GetFollowers");
			req.WriteUI32(offset);
			req.WriteUI32(count);
			return ReadPlayers(Call(req));
		}

		public List<byte[]> GetPlayers()
		{
			return ReadPlayers(Call(Request("GetPlayers")));
		}

		/// <summary>
		/// friendIds limits a friends ranking to those players; null asks for the whole ranking.
		/// </summary>
		public RankingData GetRanking(RankingType type, int count, List<string> friendIds)
		{
			var req = Request("GetRanking");
			req.WriteUI32((uint)type);
			req.WriteSI64(count);
			// WriteStrArray sends a null array as count 0, so an empty friendIds list sends the
			// same bytes as null.
			req.WriteStrArray(friendIds == null ? null : friendIds.ToArray());
			var dec = Call(req);

			// Each section is read in the order the server writes it. Every list is a count
			// followed by its items, and a count of 0 reads nothing and leaves that list empty.
			var data = new RankingData();
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				data.rankingIdList.Add(dec.ReadSI64());
			}
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				data.myRecords.Add(ReadRecord(dec));
			}
			// A nonzero flag means one record follows. Otherwise aboveRecord keeps its default and
			// no further bytes belong to it.
			if (dec.ReadUI8() != 0)
			{
				data.aboveRecord = ReadRecord(dec);
			}
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				// The key is read into a local first, so the two reads plainly happen key then
				// value.
				int key = (int)dec.ReadSI64();
				data.borderScores.Add(key, (int)dec.ReadSI64());
			}
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				data.topRanking.Add(ReadRecordDetail(dec));
			}
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				data.myRanking.Add(ReadRecordDetail(dec));
			}
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				// Each border has rank, count and score, then its own counted list of reward
				// pairs.
				var border = new RankingBorderInfo();
				border.rank = (int)dec.ReadSI64();
				border.count = (int)dec.ReadSI64();
				border.score = (int)dec.ReadSI64();
				for (uint j = dec.ReadUI32(); j > 0; --j)
				{
					var reward = new RankingRewardInfo();
					reward.trigerMailId = (int)dec.ReadSI64();
					reward.trigerMailCount = (int)dec.ReadSI64();
					border.rewards.Add(reward);
				}
				data.borderInfoList.Add(border);
			}
			return data;
		}

		/// <summary>
		/// The values come back in the order of the names.
		/// </summary>
		public long[] GetCounterValues(string[] names)
		{
			var req = Request("GetCounterValues");
			req.WriteStrArray(names);
			var dec = Call(req);
			// The array length comes from the server's count, not from names.Length.
			var values = new long[dec.ReadUI32()];
			for (int i = 0; i < values.Length; ++i)
			{
				values[i] = dec.ReadSI64();
			}
			return values;
		}

		#endregion

		#region Social network accounts

		public void BindFacebookUser(string facebookId)
		{
			var req = Request("BindFacebookUser");
			req.WriteStr(facebookId);
			Call(req);
		}

		public void UpdateFacebookFriends(List<string> facebookIds)
		{
			var req = Request("UpdateFacebookFriends");
			req.WriteStrArray(facebookIds == null ? null : facebookIds.ToArray());
			Call(req);
		}

		/// <summary>
		/// Returns the user id bound to the social network id, or null.
		/// </summary>
		public string FindFacebookUser(string facebookId)
		{
			var req = Request("FindFacebookUser");
			req.WriteStr(facebookId);
			var userId = Call(req).ReadStr();
			// The server answers an unbound id with an empty string, which is returned as null.
			return userId.Length == 0 ? null : userId;
		}

		/// <summary>
		/// Returns the social network id bound to the user id, or null.
		/// </summary>
		public string FindFacebookUserFacebookId(string userId)
		{
			var req = Request("FindFacebookUserFacebookId");
			req.WriteStr(userId);
			var facebookId = Call(req).ReadStr();
			return facebookId.Length == 0 ? null : facebookId;
		}

		#endregion

		#region Party lobby

		/// <summary>
		/// Searches the parties open to this player.
		/// </summary>
		public byte[] FindHost(int level, int element, int role, int range)
		{
			var req = Request("FindHost");
			req.WriteSI64(level);
			req.WriteSI64(element);
			req.WriteSI64(role);
			req.WriteSI64(range);
			return CallSaveData(req);
		}

		/// <summary>
		/// The address of the party server a new party is made on.
		/// </summary>
		public IPAddress GetRemoteAddress()
		{
			// IPAddress.Parse throws FormatException if the reply is not an address.
			return IPAddress.Parse(Call(Request("GetRemoteAddress")).ReadStr());
		}

		/// <summary>
		/// The address of the party server that holds the party; IPAddress.Any when there is no
		/// such party.
		/// </summary>
		public IPAddress GetServerAddress(int partyId)
		{
			var req = Request("GetServerAddress");
			req.WriteSI64(partyId);
			return IPAddress.Parse(Call(req).ReadStr());
		}

		#endregion

		private IxrelinEncoder Request(string method)
		{
			return IxrelinConnection.Request(method, SessionId);
		}

		/// <summary>
		/// Every request goes to this instance's host, port and encryption setting. An error reply
		/// surfaces as IxrelinServerException from IxrelinConnection.Call.
		/// </summary>
		private IxrelinDecoder Call(IxrelinEncoder request)
		{
			return IxrelinConnection.Call(m_HostName, m_Port, m_Encrypted, ConnectTimeout, request);
		}

		/// <summary>
		/// Save data is a varint length followed by that many bytes, the same block FindPlayer and
		/// ReadPlayers read.
		/// </summary>
		private byte[] CallSaveData(IxrelinEncoder request)
		{
			var dec = Call(request);
			return dec.ReadBytes((int)dec.ReadUI32());
		}

		/// <summary>
		/// Reads 16 raw bytes, the layout that IxrelinEncoder.WriteGuid writes with
		/// Guid.ToByteArray.
		/// </summary>
		private static Guid ReadGuid(IxrelinDecoder dec)
		{
			return new Guid(dec.ReadBytes(16));
		}

		/// <summary>
		/// Buffer.BlockCopy copies the table in row-major memory order, and the dimensions are not
		/// sent. For example, a 2x3 table {{1,2,3},{4,5,6}} goes as count 6 then 1,2,3,4,5,6, so
		/// the server must know the shape.
		/// </summary>
		private static void WriteTable(IxrelinEncoder req, uint[,] table)
		{
			var flat = new uint[table.Length];
			Buffer.BlockCopy(table, 0, flat, 0, flat.Length * sizeof(uint));
			req.WriteUI32Array(flat);
		}

		/// <summary>
		/// A count followed by each player's length-prefixed data. A count of 0 gives an empty
		/// list, not null.
		/// </summary>
		private static List<byte[]> ReadPlayers(IxrelinDecoder dec)
		{
			var players = new List<byte[]>();
			for (uint i = dec.ReadUI32(); i > 0; --i)
			{
				players.Add(dec.ReadBytes((int)dec.ReadUI32()));
			}
			return players;
		}

		private static RankingRecord ReadRecord(IxrelinDecoder dec)
		{
			var record = new RankingRecord();
			record.rank = (int)dec.ReadSI64();
			record.count = (int)dec.ReadSI64();
			record.score = (int)dec.ReadSI64();
			return record;
		}

		/// <summary>
		/// The first three fields match ReadRecord, followed by the user id and the length-prefixed
		/// player data.
		/// </summary>
		private static RankingRecordDetail ReadRecordDetail(IxrelinDecoder dec)
		{
			var detail = new RankingRecordDetail();
			detail.rank = (int)dec.ReadSI64();
			detail.count = (int)dec.ReadSI64();
			detail.score = (int)dec.ReadSI64();
			detail.userId = dec.ReadStr();
			detail.data = dec.ReadBytes((int)dec.ReadUI32());
			return detail;
		}
	}
}
