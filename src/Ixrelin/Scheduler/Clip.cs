/*
 * Base class for scheduler clips, stored as ScriptableObjects. The scheduler moves each clip
 * through Enter, Idle on later frames, Exit and Release. Each public step sets Status and the
 * counters before calling the matching virtual hook that subclasses override. A serialized byte of
 * flags records kill, run-once, reference, skip and executed state; the kill bit is reset on
 * enable, Enter and Release, and the executed bit only on enable.
 */
using UnityEngine;
using System;

namespace Ixrelin.Scheduler
{
    public abstract class ClipBase : ScriptableObject
    {
        public byte actorIndex = 0;
        public int frame;
        [SerializeField]
        private ClipFlags flags;

        public ClipStatus Status { get; set; }

        public ClipSubStatus SubStatus { get; set; }

        /// <summary>
        /// A point clip starts and ends on one frame: EndFrame maps onto BeginFrame, so setting
        /// either moves both unless a subclass overrides them.
        /// </summary>
        public virtual int BeginFrame
        {
            get
            {
                return frame;
            }

            set
            {
                frame = value;
            }
        }

        public virtual int EndFrame
        {
            get
            {
                return BeginFrame;
            }

            set
            {
                BeginFrame = value;
            }
        }

        /// <summary>
        /// Progress counter that Enter seeds from ClipParameter.Interval and Idle advances by
        /// Delta.
        /// </summary>
        public long Count { get; private set; }

        private int Delta { get; set; }

        public int Result { get; protected set; }

        private bool GetFlagValueOf(ClipFlags flag)
        {
            // True only when every bit of the given flag is set.
            return ((byte)flags & (byte)flag) == (byte)flag;
        }

        private void SetFlagValueOf(ClipFlags flag, bool value)
        {
            if (value)
            {
                flags = (ClipFlags)((byte)flags | (byte)flag);
            }
            else
            {
                // Clears only the given bits and keeps the rest.
                flags = (ClipFlags)((byte)flags & ~(byte)flag);
            }
        }

        public bool IsKilled
        {
            get
            {
                return GetFlagValueOf(ClipFlags.IsKilled);
            }
            set
            {
                SetFlagValueOf(ClipFlags.IsKilled, value);
            }
        }

        public bool IsRunOnce
        {
            get
            {
                return GetFlagValueOf(ClipFlags.RunOnce);
            }
            set
            {
                SetFlagValueOf(ClipFlags.RunOnce, value);
            }
        }

        public bool IsReferenced
        {
            get
            {
                return GetFlagValueOf(ClipFlags.Referenced);
            }
            set
            {
                SetFlagValueOf(ClipFlags.Referenced, value);
            }
        }

        public bool IsSkip
        {
            get
            {
                return GetFlagValueOf(ClipFlags.Skip);
            }
            set
            {
                SetFlagValueOf(ClipFlags.Skip, value);
            }
        }

        public bool IsNoneSkip
        {
            get
            {
                return GetFlagValueOf(ClipFlags.NoneSkip);
            }
            set
            {
                SetFlagValueOf(ClipFlags.NoneSkip, value);
            }
        }

        public bool IsExecuted
        {
            get
            {
                return GetFlagValueOf(ClipFlags.Executed);
            }
            set
            {
                SetFlagValueOf(ClipFlags.Executed, value);
            }
        }

        public virtual bool CheckCreateClipByKey(int key)
        {
            // A key with bit 4096 set refuses creation and any other key allows it; for example,
            // 4097 is refused and 4095 is allowed.
            if ((4096 & key) != 0)
            {
                return false;
            }

            return true;
        }

        public virtual bool GetValidEnableCreateClipFlag()
        {
            return true;
        }

        /// <summary>
        /// Unity calls this when the asset loads or is instantiated, so every clip starts in Wait
        /// with zeroed counters and Result -1. Flags other than kill and executed keep their
        /// serialized values.
        /// </summary>
        protected void OnEnable()
        {
            Status = ClipStatus.Wait;
            SubStatus = ClipSubStatus.Normal;
            Count = 0;
            Delta = 0;
            Result = -1;
            IsKilled = false;
            IsExecuted = false;
        }

        /// <summary>
        /// Scheduleの開始直後の初期化処理
        /// </summary>
        /// <param name="clipParameter">Clip parameter.</param>
        public void Enter(ClipParameter clipParameter)
        {
            IsKilled = false;
            Status = ClipStatus.Initial;
            SubStatus = ClipSubStatus.Normal;
            // Count starts at the scheduler's current interval rather than at zero, so a clip
            // entered partway through already includes the frames elapsed so far.
            Count = clipParameter.Interval;
            Delta = 0;
            Result = -1;
            OnEnter(clipParameter);
        }

        protected virtual void OnEnter(ClipParameter clipParameter)
        {
        }

        /// <summary>
        /// 初期化完了後の動作
        /// </summary>
        /// <param name="clipParameter">Clip parameter.</param>
        public void Idle(ClipParameter clipParameter)
        {
            Delta = 0;
            // The first Idle after Enter only moves Initial to Run and adds nothing. Each later
            // call adds CDevFramePerFrame times the scheduler speed, truncated: for example, 2 at
            // speed 1.5 adds 3, and speed 0 adds nothing, because only positive deltas count.
            if (Status == ClipStatus.Initial)
            {
                Status = ClipStatus.Run;
            }
            else
            {
                Delta = (int)(clipParameter.CDevFramePerFrame * clipParameter.Scheduler.Speed);
                if (Delta > 0)
                {
                    Count += Delta;
                }
            }
            OnIdle(clipParameter);
        }

        protected virtual void OnIdle(ClipParameter clipParameter)
        {
        }

        /// <summary>
        /// Schedule終了前の処理
        /// </summary>
        /// <param name="clipParameter">Clip parameter.</param>
        public void Exit(ClipParameter clipParameter)
        {
            // Exit only marks End before calling the hook; Release later resets the kill flag and
            // moves the clip to Release.
            Status = ClipStatus.End;
            OnExit(clipParameter);
        }

        protected virtual void OnExit(ClipParameter clipParameter)
        {
        }

        /// <summary>
        /// Schedule終了後の処理
        /// </summary>
        /// <param name="clipParameter">Clip parameter.</param>
        public void Release(ClipParameter clipParameter)
        {
            IsKilled = false;
            Status = ClipStatus.Release;
        }
    }
}
