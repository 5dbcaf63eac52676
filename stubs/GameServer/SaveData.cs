// The server save data the client reads (src/Ixrelin/Db/DbManager.ServerSaveData.cs, layout version 7): the
// four regions (server, region, temporary, debug) one after the other, the header giving their
// offsets. A new account's save is all zero apart from the header and its player id; the server
// writes only the fields it keeps itself (name, comment, bound account, the world flag bits of
// what it holds, the card box cards it moves to and from the warehouse), at the offsets the
// client reads them from. Beside it the server keeps two forms of src/Ixrelin/Db/DbManager.SaveDataDecode.cs:
// the warehouse (ServerToWareHouseServerSaveData) and the party items
// (ServerToPartyItemServerSaveData).
using System;
using System.Text;

namespace GameServer
{
	internal static class SaveData
	{
		private const short Version = 7;
		private const int ServerSize = 128 * 1024;
		private const int RegionSize = 64 * 1024;
		private const int TemporarySize = 128 * 1024;
		private const int DebugSize = 4 * 1024;

		public const int WorldFlagOffset = 12;
		public const uint WareHouseCreated = 0x4, PartyItemCreated = 0x10, UserNameEntered = 0x40000;
		public const int RegionOffsetsOffset = 16;	// region, temporary, debug, end
		public const int JobLevelOffset = 76;
		public const int DeviceIdOffset = 41416, DeviceIdLength = 32;	// the device id the client compares with its own
		public const int NameOffset = 41448;		// also NetworkManager.OFFSET_PLAYER_NAME
		public const int NameLength = 40;
		public const int BindAccountOffset = 41496;
		public const int BindAccountLength = 16;
		public const int PlayerIdOffset = 41568;
		public const int CommentOffset = 43112;
		public const int CommentLength = 128;

		// A card record (DbManager.ClientSave.cs SetupCardInfo) opens with its own index + 1 (0: free) and
		// holds its flags (bit 1: favourite) at byte 13. The card box follows the 100 job cards.
		public const int CardSize = 32, CardFlags = 13;
		public const int CardsOffset = 8520, CardCount = 1024;
		public const int WareHouseCardsOffset = 16, WareHouseCardCount = 2048;
		public const int WareHouseSize = WareHouseCardsOffset + WareHouseCardCount * CardSize;

		// The party item form: item counts and quest masks (kept by the server), then what the
		// client sends of its party settings and stamps.
		public const int PartyItemSize = 4044;
		public const int PartyRoleOffset = 2304, PartyLevelOffset = 2328, PartyIndexOffset = 2334;
		public const int PartyCommentOffset = 2336, PartyCommentLength = 128;
		public const int FindFilterOffset = 3104, StampTableNewOffset = 3248, StampPageOffset = 3412;
		public static readonly int[] StampInfoOffsets = { 3376, 3936, 3972, 4008 };

		public static byte[] New(byte[] playerId)
		{
			var save = new byte[ServerSize + RegionSize + TemporarySize + DebugSize];
			BitConverter.GetBytes(Version).CopyTo(save, 0);
			BitConverter.GetBytes((uint)ServerSize).CopyTo(save, RegionOffsetsOffset);
			BitConverter.GetBytes((uint)(ServerSize + RegionSize)).CopyTo(save, RegionOffsetsOffset + 4);
			BitConverter.GetBytes((uint)(ServerSize + RegionSize + TemporarySize)).CopyTo(save, RegionOffsetsOffset + 8);
			BitConverter.GetBytes((uint)save.Length).CopyTo(save, RegionOffsetsOffset + 12);
			playerId.CopyTo(save, PlayerIdOffset);
			return save;
		}

		/// <summary>
		/// False when the text does not fit the field (the field keeps its old text).
		/// </summary>
		public static bool SetText(byte[] save, int offset, int length, string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
			if (bytes.Length > length)
			{
				return false;
			}
			Array.Clear(save, offset, length);
			bytes.CopyTo(save, offset);
			return true;
		}

		public static void SetFlag(byte[] save, uint flag)
		{
			BitConverter.GetBytes(BitConverter.ToUInt32(save, WorldFlagOffset) | flag).CopyTo(save, WorldFlagOffset);
		}

		/// <summary>
		/// Moves the card of record `slot` in one card list to the first free record of another,
		/// numbered for that record. False when the record is free or the other list is full.
		/// </summary>
		public static bool MoveCard(byte[] from, int fromOffset, int slot, byte[] to, int toOffset, int toCount)
		{
			int source = fromOffset + slot * CardSize;
			if (BitConverter.ToInt16(from, source) <= 0)
			{
				return false;
			}
			for (int i = 0; i < toCount; ++i)
			{
				int target = toOffset + i * CardSize;
				if (BitConverter.ToInt16(to, target) <= 0)
				{
					Buffer.BlockCopy(from, source, to, target, CardSize);
					BitConverter.GetBytes((short)(i + 1)).CopyTo(to, target);
					Array.Clear(from, source, CardSize);
					return true;
				}
			}
			return false;
		}

		public static string GetText(byte[] save, int offset, int length)
		{
			int end = Array.IndexOf(save, (byte)0, offset, length);
			return Encoding.UTF8.GetString(save, offset, (end < 0 ? offset + length : end) - offset);
		}
	}
}
