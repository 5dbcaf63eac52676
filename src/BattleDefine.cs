/// <summary>
/// Values the battle screens read from records and status entries.
/// </summary>
public static class BattleDefine
{
	/// <summary>
	/// Target range of an ability record (value 33), numbered as Db.Api.CARD_ABILITY_TARGET_TYPE.
	/// </summary>
	public enum AreaSelectType
	{
		SINGLE = 0,
		RANGE = 1,
		MULTI = 2,
	}

	/// <summary>
	/// Index into the array BattleActor.GetStatusEffectEntry returns: { id, turn, state, param }.
	/// </summary>
	public enum DebuffStatusEffectParameterType
	{
		StateType = 2,
	}
}
