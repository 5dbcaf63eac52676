namespace Ixrelin.Field.Constants
{
	/// <summary>
	/// Reward item ids: the top 4 bits hold the category (DbManager.TemporaryRewardItemCore), so
	/// CARD masks an id down to its card id. GIL and MAGIC_CRYSTAL are the whole ids of the two
	/// currency items (item value 2 and 3, as GuiFieldRewardItem reads them).
	/// </summary>
	public enum ITEM_ID_MASKS : uint
	{
		GIL = 2,
		MAGIC_CRYSTAL = 3,
		CARD = 0x0FFFFFFF,
	}
}
