namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Auto ability indices (keys of JobCardParameter.autoAbility) that the ability figures test.
		/// </summary>
		public static class ABILITY_TYPE
		{
			// The card groups 0, 1, 2 and 5 are linked by the abilities 326 to 329 (JobCardInfo.isJobMatchCard).
			public const int LINK_AI = 326;
			public const int LINK_NI = 327;
			public const int LINK_SA = 328;
			public const int LINK_MO = 329;
			// No index in the code fixes these: they are kept apart from the ability indices.
			public const int PARTY_ATTACK_UP = 1100;
			public const int PARTY_BREAK_UP = 1101;
			public const int ENCHANT_HONO = 1102;
			public const int ENCHANT_KOOLI = 1103;
			public const int ENCHANT_DENKI = 1104;
			public const int ENCHANT_IKASU = 1105;
			public const int ENCHANT_KOROSU = 1106;
			public const int ENCHANT_KIWAMI = 1107;
		}
	}
}
