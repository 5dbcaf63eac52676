namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Float parameters read through GetFloatParameter/SetFloatParameter.
		/// </summary>
		public enum ParameterFloatType
		{
		}
	}
}
