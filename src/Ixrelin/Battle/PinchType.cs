namespace Ixrelin.Battle
{
	/// <summary>
	/// Pinch auto abilities; Max is the length of the pinch flags kept in the battle save data.
	/// </summary>
	public enum PinchType
	{
		Max = 16,
	}
}
