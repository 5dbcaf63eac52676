namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Tutorial steps by number, for comparing with GetTutorialStep.
		/// </summary>
		public static class TutorialStep
		{
			public const TUTORIAL_STEP Tutorial_004 = (TUTORIAL_STEP)4;
			public const TUTORIAL_STEP Tutorial_013 = (TUTORIAL_STEP)13;
		}
	}
}
