/// <summary>
/// Battle GUI choices; zero means no effect or an unknown element.
/// </summary>
public enum GuiBattlePlayerTurnEffect
{
	None = 0,
	Normal,
	Fairy,
}

public enum GuiBattleElementType
{
	Unknown = 0,
	None,
	Fire,
	Water,
	Wind,
	Earth,
	Light,
	Dark,
	Heart,
	Rainbow,
}
