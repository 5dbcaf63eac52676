namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Reach of the pad combo damage (BattleData.padDamageType): 2 hits every enemy.
		/// </summary>
		public enum PadDamageType
		{
			Item = 2,
		}
	}
}
