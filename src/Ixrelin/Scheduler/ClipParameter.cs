/*
 * A value type handed to clip hooks that carries the scheduler and the current interval, and
 * forwards actor lookups and the frame ratio to the scheduler.
 */
namespace Ixrelin.Scheduler
{
    public struct ClipParameter
    {
        /// <summary>
        /// Chaining to this() zeroes Interval before the scheduler is set. A default-constructed
        /// struct has a null Scheduler, so its forwarding members would throw.
        /// </summary>
        public ClipParameter(Scheduler scheduler) : this()
        {
            Scheduler = scheduler;
        }

        public Scheduler Scheduler { get; private set; }

        public ScheduleActor GetActor(int index)
        {
            return Scheduler.GetActor(index);
        }

        public ClipBase GetClip(int index)
        {
            return null;
        }

        public int CDevFramePerFrame
        {
            get
            {
                return Scheduler.CDevFramePerFrame;
            }
        }

        public int InternalPrecision
        {
            get
            {
                return -1;
            }
        }

        public int FrameRate
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// 現在の実行フレーム数
        /// </summary>
        public long Interval { get; set; }

        public bool IsDownloading
        {
            get
            {
                return Zone.Api.IsDownloading();
            }
        }
    }
}
