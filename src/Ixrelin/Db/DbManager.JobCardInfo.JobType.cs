namespace Ixrelin.Db
{
	public partial class DbManager
	{
		public partial class JobCardInfo
		{
			/// <summary>
			/// Kinds of job card (job_type): the save codes 1 to 4 become NORMAL, EARTH, SUBJOB and
			/// REVIVAL_ITEM, whose weapons are "ws", "ww", "wk" and "wf" (GetJobParam). The job groups
			/// of a card (Sbyte8) use the same numbers: 0, 1, 2 and 5 (isJobMatchCard), and 6 for every
			/// job, as the element column uses 6 for every element (isUseCard).
			/// </summary>
			public enum JobType
			{
				NORMAL = 0,
				EARTH = 1,
				SUBJOB = 2,
				REVIVAL_ITEM = 5,

				Knight = 0,
				Ninja = 1,
				Samurai = 2,
				Monk = 5,
				All = 6,
			}

			public uint job_ability_custom;
		}
	}
}
