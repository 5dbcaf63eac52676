namespace Ixrelin.Battle
{
	public static class ConstantValues
	{
		/// <summary>
		/// Player jobs as BattleActor.JobType gives them.
		/// </summary>
		public static class ePlayerJob
		{
			public const Db.Api.JOB_TYPE Swordman = Db.Api.JOB_TYPE.JOB_TYPE_FORCE;
		}
	}
}
