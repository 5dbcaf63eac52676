namespace Ixrelin.Battle
{
	/// <summary>
	/// Chains Party.Api.GetChainCommand ranks: Attribute counts the card abilities of one element.
	/// </summary>
	public enum BattleChainType
	{
		Attribute = (int)MultiBattleCommandType.CARD_ABILITY,
	}
}
