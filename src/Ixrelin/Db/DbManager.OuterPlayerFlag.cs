namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Bits of OuterPlayer.flags, one byte from the server.
		/// </summary>
		[System.Flags]
		public enum OuterPlayerFlag : byte
		{
			None = 0,
			FRIEND = 1 << 0,
			FLOW = 1 << 0,	// the follow bit, that of FRIEND: the screens read bit 0
			SUPPORTER = 1 << 2,
		}
	}
}
