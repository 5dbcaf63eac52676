namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Category of an auto ability (its Flag04 column).
		/// </summary>
		public enum AutoAbilityAttirbute
		{
			AUTOABILITYATTIRBUTE_PARAM,
			AUTOABILITYATTIRBUTE_ABILITY,
			AUTOABILITYATTIRBUTE_STRENGTHEN,
			AUTOABILITYATTIRBUTE_RAID,
		}
	}
}
