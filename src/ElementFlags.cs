/// <summary>
/// Bits of a state pool's localFlag that tell what became of its element: ElementDestroy is the
/// clear bit and Lost the bit above RequestVisible (Db.DbManager.StatePoolSaveData.LocalFlag).
/// </summary>
public enum ElementFlags : uint
{
	ElementDestroy = (uint)Ixrelin.Db.DbManager.StatePoolSaveData.LocalFlag.Clear,
	Lost = (uint)Ixrelin.Db.DbManager.StatePoolSaveData.LocalFlag.Unknown,
}
