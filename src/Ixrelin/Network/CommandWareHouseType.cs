namespace Ixrelin.Network
{
	/// <summary>
	/// WareHouse request type. Callers send 0 (to the warehouse) and 1 (out of it) as the raw
	/// warehouse mode, so the whole-warehouse update follows them.
	/// </summary>
	public enum CommandWareHouseType : uint
	{
		WareHouseType_ALL = 2,		///< お気に入り情報の全体更新
	}
}
