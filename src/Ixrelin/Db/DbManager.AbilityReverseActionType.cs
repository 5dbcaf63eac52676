namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Values of the ability column GetVerifiedSbyteValue73 (RecordSheet18.Record); 0 is none.
		/// </summary>
		public enum AbilityReverseActionType
		{
			WarpPosition = 1,
		}
	}
}
