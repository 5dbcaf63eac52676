namespace Ixrelin.Field
{
	public class StateChange
	{
		/// <summary>
		/// Values of the state change column GetNumber130 (RecordSheet21.Record); 0 allows continue
		/// and helpers (GuiSelectBattle), any other value blocks them.
		/// </summary>
		public enum AtevChangeOption
		{
			ContinueEnable = 0,
		}
	}
}
