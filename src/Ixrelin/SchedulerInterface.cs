/*
 * Callback contracts for the scheduler. A holder exposes a motion listener. A schedule listener is
 * told of start, end, abort, block ends, frames, parent data and release, and it answers pause and
 * next-block queries.
 */
namespace Ixrelin
{
	namespace Scheduler
	{
		#region
		public interface IClipListenerHolder
		{
			ICutMotionListener MotionListener { get; }
		}
		#endregion


		#region
		public interface ISchedulerListener
		{
			void OnStartOfSchedule(Scheduler scheduler, uint currentFrame);
			void OnEndOfSchedule(Scheduler scheduler, uint currentFrame);
			/// <summary>
			/// Carries both the next block index and its instance index.
			/// </summary>
			void OnEndOfBlock(Scheduler scheduler, uint currentFrame, int nextBlockIndex, int nextBlockInstanceIndex);
			void OnCurrentFrame(Scheduler scheduler, uint currentFrame);
			int OnSelectedNextBlock(Scheduler scheduler, int nextBlockInstanceIndex);
			bool OnIsPauseOfSchedule(Scheduler scheduler);
			void OnAbortOfSchedule(Scheduler scheduler, uint currentFrame);
			void OnReceiveParentData(Scheduler scheduler, object data);
			void OnReleaseOfSchedule(Scheduler scheduler);
			void OnAfterReleaseOfSchedule(Scheduler scheduler);
		}
		#endregion
	}
}
