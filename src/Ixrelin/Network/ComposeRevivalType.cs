namespace Ixrelin.Network
{
	/// <summary>
	/// Compose type sent with ComposeCard. It is compared with the card's revival type, so the
	/// energy compose is the one without a revival.
	/// </summary>
	public static class ComposeRevivalType
	{
		public const Ixrelin.Db.Api.CARD_COMP_REVIVAL ComopseRevivalType_ENERGY = Ixrelin.Db.Api.CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE;
	}
}
