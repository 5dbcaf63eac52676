/*
 * A scheduler that plays one cut-scene resource for a motion layer and reports no block as
 * finished on its own. Flush and CalcFlushSpeed both measure the frames left in block 0: Flush
 * sets the matching Speed and executes at once, while CalcFlushSpeed returns that speed for Update
 * to use later.
 */
using UnityEngine;

using Ixrelin.Scheduler;

namespace Ixrelin.Motion
{
    public class MccScheduler : global::Ixrelin.Scheduler.Scheduler
    {
		public string stateName;

        public MccScheduler(CutSceneResourceData resourceData) : base(resourceData)
        {
            _schedulerType = SchedulerType.MotionScheduler;
        }

        protected override bool IsFinishBlock(Block block)
        {
			return false;
        }

        public void SetShortCutInFrame(int frame) {
            SetShortCutInFrameImpl(frame);
        }

		public void Flush()
		{
			var block = GetBlock(0);

			float frames = block.EndFrame - (int)CurrentCDevFrame;
			if(frames <= 0)
			{
				return;
			}
			Speed = frames / ScheduleTimer.CDevFramePerFrame;
			Execute();
        }

		public int GetLength()
		{
			Block block = GetBlock(0);

			return block.EndFrame - block.StartFrame;
		}
		
		internal float CalcFlushSpeed()
		{
			var block = GetBlock(0);

			float frames = block.EndFrame - (int)CurrentCDevFrame;
			if(frames <= 0)
			{
				return 0;
			}

			return frames / ScheduleTimer.CDevFramePerFrame;
		}
    }
}
