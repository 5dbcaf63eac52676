namespace Ixrelin.Battle
{
	public static class BattleCriteria
	{
		/// <summary>
		/// Value 11 of an ability record; SELF is the enemy ability that makes its user leave,
		/// the number DbManager.AbilityRetreatType.ClassLeave gives the same field.
		/// </summary>
		public enum CalcType
		{
			SELF = 1,
		}
	}
}
