namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Values of the ability column GetVerifiedSbyteValue75 (RecordSheet18.Record); 0 is none.
		/// </summary>
		public enum AbilityPlaceMentCancelType
		{
			TargetIs = 1,
		}
	}
}
