namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Argument of ThreadExecClientSaveData: the file name, whether to load or save, and the
		/// bytes to save or the bytes loaded.
		/// </summary>
		public class ThreadExecClientSaveDataArg
		{
			public byte[] data;
			public string name;
			public bool load;
		}
	}
}
