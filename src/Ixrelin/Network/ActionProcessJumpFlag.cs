namespace Ixrelin.Network
{
	/// <summary>
	/// Bit flags StartAction sends to skip steps of the action.
	/// </summary>
	public enum ActionProcessJumpFlag : uint
	{
		EndBattle = 1 << 0,		///< バトルを飛ばす
	}
}
