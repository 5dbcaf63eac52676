namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Card elements (card column Sbyte9, mana elements); 0 is a real element.
		/// </summary>
		public enum CARD_ATTRIBUTE
		{
			FIRE = 0,
			ICE,
			THUNDER,
			LIFE,
			DEATH,
			ULTIMATE,
		}
	}
}
