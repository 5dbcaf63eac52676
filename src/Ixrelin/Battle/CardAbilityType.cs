namespace Ixrelin.Battle
{
	/// <summary>
	/// Slots of BattleActor.CardAbilityInfos: 0 to 3 hold the deck cards and 4 the friend card.
	/// </summary>
	public enum CardAbilityType
	{
		EtherPowder = 4,
	}
}
