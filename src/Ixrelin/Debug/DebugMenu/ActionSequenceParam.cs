namespace Ixrelin.Debug.DebugMenu
{
	/// <summary>
	/// One entry of ActionSequence.list, filled by FieldManager when a sequence starts.
	/// </summary>
	public class ActionSequenceParam
	{
		public string type;
		public string statePool;
		public uint[] actionSequence;
	}
}
