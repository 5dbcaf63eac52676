/*
 * Named actor data whose create and release always succeed without work.
 */
namespace Ixrelin.Scheduler
{
	public class ModelActor : ScheduleActor
	{
		public string ActorName;
		public string ActorSpec;
		public override bool Create()
		{
			return true;
		}

		public override bool Release()
		{
			return true;
		}
	}
}
