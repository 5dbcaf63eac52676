namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Element influence of a region or step battle, as returned by BattleUtility.GetElementInfluenceType.
		/// </summary>
		public static class BattleElementInfluenceType
		{
			public const int None = 0;
		}
	}
}
