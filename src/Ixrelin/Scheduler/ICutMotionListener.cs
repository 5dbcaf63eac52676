/*
 * An interface in Ixrelin.Scheduler that declares no members.
 */
namespace Ixrelin
{
	namespace Scheduler
	{
		#region
		public interface ICutMotionListener
		{
		}
		#endregion
	}
}
