namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Values of the ability column GetVerifiedSbyteValue11 (RecordSheet18.Record); 0 is none.
		/// </summary>
		public enum AbilityRetreatType
		{
			ClassLeave = 1,
		}
	}
}
