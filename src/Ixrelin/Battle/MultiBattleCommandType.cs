namespace Ixrelin.Battle
{
	/// <summary>
	/// Command types a party member queues with Party.Api.SetCommandStock. The numbers are those of
	/// PartyCommonSaveData.PartyCommandType; COMMAND_END is the end marker the stock closes a turn
	/// with (PartyCommonSaveData.EMPTY_COMMAND_TYPE).
	/// </summary>
	public enum MultiBattleCommandType
	{
		NORMAL_ATTACK = 1,
		CARD_ABILITY = 2,
		JOB_ABLITY = 3,
		ELEMENT_RECAST = 4,
		ACTION_PASS = 5,
		ABILITY_ATTACK = 6,
		COMMAND_END = 0xFFFF,
	}
}
