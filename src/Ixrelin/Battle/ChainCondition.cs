namespace Ixrelin.Battle
{
	/// <summary>
	/// Action types Party.Api.GetChainCommand ranks a chain by.
	/// </summary>
	public static class ChainCondition
	{
		public const int ELEMENT_RECAST = (int)MultiBattleCommandType.ELEMENT_RECAST;
	}
}
