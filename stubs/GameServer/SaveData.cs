// The server save data the client reads (src/Ixrelin/Db/DbManager.6.cs, layout version 7): the
// four regions (server, region, temporary, debug) one after the other, the header giving their
// offsets. A new account's save is all zero apart from the header and its player id; the server
// writes only the fields it keeps itself (name, comment, bound account), at the offsets the
// client reads them from.
using System;
using System.Text;

namespace GameServer
{
	internal static class SaveData
	{
		private const short Version = 7;
		private const int ServerSize = 128 * 1024;
		private const int RegionSize = 64 * 1024;
		private const int TemporarySize = 64 * 1024;
		private const int DebugSize = 4 * 1024;

		public const int RegionOffsetsOffset = 16;	// region, temporary, debug, end
		public const int JobLevelOffset = 76;
		public const int NameOffset = 41448;		// also NetworkManager.OFFSET_PLAYER_NAME
		public const int NameLength = 40;
		public const int BindAccountOffset = 41496;
		public const int BindAccountLength = 16;
		public const int PlayerIdOffset = 41568;
		public const int CommentOffset = 43112;
		public const int CommentLength = 128;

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

		public static string GetText(byte[] save, int offset, int length)
		{
			int end = Array.IndexOf(save, (byte)0, offset, length);
			return Encoding.UTF8.GetString(save, offset, (end < 0 ? offset + length : end) - offset);
		}
	}
}
