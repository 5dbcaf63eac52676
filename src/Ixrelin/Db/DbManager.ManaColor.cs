namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Mana colours in the order of a card's seven mana cost columns (Sbyte10 to Sbyte16).
		/// </summary>
		public enum ManaColor
		{
			Black = 0,
			Max = 7,
		}
	}
}
