namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Kind of action sequence in the temporary save data; numbered as GuiFieldMenu's gadget windows.
		/// </summary>
		public enum ActionSequenceType : byte
		{
			Move = 1,
			Search,
			Telepo,
		}
	}
}
