namespace Ixrelin.Field
{
	public class EventCommonAttributeDefinition
	{
		/// <summary>
		/// Values of the ability columns GetVerifiedSbyteValue73/75 (RecordSheet18.Record); 2 is the
		/// value with which the motion moves the actor (BattleActor.StatusEffect.cs).
		/// </summary>
		public enum AbilityActionTransfer
		{
			TransferOnward = 2,
		}
	}
}
