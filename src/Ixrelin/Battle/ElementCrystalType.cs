namespace Ixrelin.Battle
{
	/// <summary>
	/// Mana slot values an element crystal takes: the first plus the element, so a crystal holds the
	/// ElementAttributeType of its element.
	/// </summary>
	public enum ElementCrystalType
	{
		ElementCrystalType_Up = (int)ElementAttributeType.Fire,
	}
}
