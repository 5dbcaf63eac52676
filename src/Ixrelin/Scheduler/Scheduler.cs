/*
 * Drives a cut-scene timeline made of blocks of clips, advancing one step per Execute call.
 * Callers post a status with RequestTo, and Execute applies it through UpdateToRequestStatus.
 * While running, Execute then handles replay and abort requests, advances the ScheduleTimer, exits
 * finished clips in ExecuteClip, enters due clips in RunClip, and moves to the next block once
 * IsFinishBlock reports the block's end frame. Active sync clips hold the timeline by adding
 * elapsed CDev frames to a sync count that is subtracted from the timer position. Attached
 * listeners hear start, block end, abort and end, can override the next block, and can pause
 * execution.
 */
using System;
using UnityEngine;
using Ixrelin;
using System.Collections.Generic;
using System.Linq;
using Ixrelin.App;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// Works on the object returned by resourceData.Clone(); Dispose later disposes and destroys
    /// that object, and all block, clip and actor lookups go through it.
    /// </summary>
    public class Scheduler : IDisposable
    {
        /// <summary>
        /// Bit flags packed into _flags. Each member is one distinct bit, and every read and write
        /// goes through the static IsSet, IsClear, Set, Clear and SetBool helpers, so several flags
        /// can be set or cleared in one call.
        /// </summary>
        [Flags]
        enum Flags : int
        {
            /// <summary>
            /// When clear, RunClip skips clips whose GetValidEnableCreateClipFlag returns true;
            /// SetShortCutInFrameImpl clears it while it fast-steps.
            /// </summary>
            enableCreateClip = (1 << 0),
            /// <summary>
            /// Set by the first running Execute; a Quit request fires end and abort callbacks only
            /// when this is set.
            /// </summary>
            hasStarted = (1 << 1),
            /// <summary>
            /// Set by NextBlock when no block follows; at Quit it decides whether OnAbortOfSchedule
            /// is fired before OnEndOfSchedule.
            /// </summary>
            hasEnded = (1 << 2),
            /// <summary>
            /// Asks the next Execute to run SelectNextBlock, which catches the block up to its
            /// StartFrame; set by the constructor, CreateBlock and Reset.
            /// </summary>
            isCurrentFrame = (1 << 3),
            /// <summary>
            /// Set by Replay and consumed by RequestReplay at the start of the next running
            /// Execute.
            /// </summary>
            isReplay = (1 << 4),
            isChildSchedule = (1 << 5),
            isDebugMode = (1 << 6),
            /// <summary>
            /// Written at the end of each Execute with the IsSync value of that step.
            /// </summary>
            prevSyncFlag = (1 << 7),
            /// <summary>
            /// Set after RunClip when the next unconsidered clip is already due; the next non-held
            /// ExecuteBlock clears it and adds one step to the sync count.
            /// </summary>
            reserveClip = (1 << 8),
            /// <summary>
            /// Exposed as IsLoopForNextBlock while SelectNextBlock fast-runs frames, so code
            /// reading it can tell catch-up steps from normal ones.
            /// </summary>
            isLoopForNextBlock = (1 << 9),
            /// <summary>
            /// Raised only while running clips are exited at the end of the schedule, and during
            /// Reset if the schedule had ended.
            /// </summary>
            isExitClipForEndSchedule = (1 << 10),
            /// <summary>
            /// Raised during Reset while running and sync clips are exited.
            /// </summary>
            isExitClipForExitSchedule = (1 << 11),
            /// <summary>
            /// When set, moving to the next block clears it and cancels any pending abort-type
            /// request, so a skip stops at the next block.
            /// </summary>
            isStopSkipPerBlock = (1 << 12),
        }

        /// <summary>
        /// Only one request is held at a time: SetAbortStatus ignores new requests until the
        /// current one is cleared back to Empty.
        /// </summary>
        public enum AbortStatus : int
        {
            Empty,
            RequestAbort,
            RequestFastForward,
            RequestJumpBlock,
        }
        
        protected SchedulerType _schedulerType = SchedulerType.CutScheduler;
        private Flags _flags;

        private byte _priorityOffset = 0;
        /// <summary>
        /// Index into Blocks of the running block; it differs from _blockInstance.BlockIndex when
        /// SetNextBlock forced a block.
        /// </summary>
        private int _runBlockIndex;
        /// <summary>
        /// Position of the first clip in _clipContainer that RunClip has not yet considered;
        /// RunClip stops scanning at the first clip whose BeginFrame is still ahead, so clips are
        /// read in array order.
        /// </summary>
        private int _runClipIndex;
        /// <summary>
        /// -1 means no forced block. Otherwise CreateBlock runs this block instead of the
        /// instance's own, and ExecuteNextBlock resets instead of advancing.
        /// </summary>
        private int _nextBlockIndex = -1;
        /// <summary>
        /// Zero disables the key filter in RunClip; any other value makes RunClip skip clips whose
        /// CheckCreateClipByKey rejects it.
        /// </summary>
        private short _enableCreateClipKey = 0;

        /// <summary>
        /// CDev frame at which the current block's timeline begins, stored already shifted back by
        /// the sync count.
        /// </summary>
        private ulong _startFrame = 0;
        /// <summary>
        /// Total CDev frames the timeline has been held by sync clips, late sync starts and block
        /// overshoot; subtracted from the timer to get timeline positions.
        /// </summary>
        private ulong _syncFrameCount = 0;

        /// <summary>
        /// Null when no block is active, which makes GetBlockIndex return -1; NextBlock reads its
        /// connections.
        /// </summary>
        private BlockInstance _blockInstance;

        private AbortStatus _autoSkip = AbortStatus.Empty;
        /// <summary>
        /// Pending abort, fast-forward or jump request; NextBlock reads it to choose the next block
        /// and clears it when the schedule ends.
        /// </summary>
        private AbortStatus _abortStatus = AbortStatus.Empty;
        private string _jumpBlockName = null;

        private int _currentTime;
        private int _shortcutInFrame;
        private readonly ScheduleActor[] _actors;
        private readonly ScheduleTimer _scheduleTimer = new ScheduleTimer();
        /// <summary>
        /// Entered clips running in non-sync mode; ExecuteClip idles them each step and removes
        /// finished or killed ones.
        /// </summary>
        private readonly LinkedList<ClipBase> _runningClips = new LinkedList<ClipBase>();
        /// <summary>
        /// Entered clips in Sync sub-status; while any remain, IsSync is true, the timeline is held
        /// and no new clips start.
        /// </summary>
        private readonly LinkedList<ClipBase> _syncClips = new LinkedList<ClipBase>();
        /// <summary>
        /// Proxy actors queued by UnbindProxyActor; ExecuteClip exits their running clips, and
        /// ReleaseClip calls Unbind on each and empties the list.
        /// </summary>
        private readonly List<ProxyActor> _unbindActors = new List<ProxyActor>();

        /// <summary>
        /// Eight caller-defined bits read and written through GetUserFlag and SetUserFlag.
        /// </summary>
        private byte _userFlag;
        
        private SchedulerStatus _status = SchedulerStatus.Empty;
        /// <summary>
        /// Pending status; UpdateToRequestStatus applies it at the start of Execute and then resets
        /// it to Empty.
        /// </summary>
        private SchedulerStatus _requestStatus = SchedulerStatus.Empty;

        /// <summary>
        /// Clip array of the running block, set by CreateBlock; RunClip, IsRunClip and ResetClips
        /// work on it and do nothing while it is null.
        /// </summary>
        private ClipBase[] _clipContainer;
        private readonly CutSceneResourceData _resourceData;
        private readonly List<ISchedulerListener> _eventListeners = new List<ISchedulerListener>();

        private Vector3 _rootRotation;
        private Vector3 _rootTranslation;

        public Scheduler(CutSceneResourceData resourceData)
        {
            this._resourceData = resourceData.Clone();
            _actors = this._resourceData.Actors;
            // Clip creation is enabled and the current-frame catch-up is pending from the start.
            _flags = Flags.enableCreateClip | Flags.isCurrentFrame;
            
            _schedulerType = SchedulerType.CutScheduler;
        }

        public SchedulerType SchedulerType { get { return _schedulerType; } }
        
        // static function part. Don't touch.
        // ↓ here ↓
        private static List<ClipBase> s_runClips = new List<ClipBase>();
        
        /// <summary>
        /// True only when every bit of flagToTest is set, so a combined mask needs all of its bits.
        /// </summary>
        private static bool IsSet(Flags flags, Flags flagToTest)
        {
            return (flags & flagToTest) == flagToTest;
        }

        private static bool IsClear(Flags flags, Flags flagToTest)
        {
            return !IsSet(flags, flagToTest);
        }

        private static Flags Set(Flags flags, Flags setFlags)
        {
            return flags | setFlags;
        }

        private static Flags Clear(Flags flags, Flags clearFlags)
        {
            return flags & ~clearFlags;
        }

        /// <summary>
        /// Sets or clears the target bits depending on value, leaving every other bit unchanged.
        /// </summary>
        private static Flags SetBool(Flags flags, Flags target, bool value)
        {
            if (value)
            {
                return Set(flags, target);
            }
            else
            {
                return Clear(flags, target);
            }
        }
        // ↑ here ↑
        //--------------------

        public ScheduleActor GetActor(int index)
        {
            // An index outside the actor array throws.
            return _actors[index];
        }

        public T GetActor<T>(string name) where T : ScheduleActor
        {
            // Returns the first actor with that name that is also a T, or null when none matches,
            // including when the only same-named actor is of another type.
            var actor = _actors.Where(item => item.name == name).OfType<T>().FirstOrDefault();
            return actor;
        }

        public bool IsLoopForNextBlock { get { return IsSet(_flags, Flags.isLoopForNextBlock); } }
        public bool IsExitClipForEndSchedule { get { return IsSet(_flags, Flags.isExitClipForEndSchedule); } }
        public bool IsExitClipForExitSchedule { get { return IsSet(_flags, Flags.isExitClipForExitSchedule); } }
        public bool IsStopSkipPerBlock
        {
            get { return IsSet(_flags, Flags.isStopSkipPerBlock); }
            set { _flags = SetBool(_flags, Flags.isStopSkipPerBlock, value); }
        }

        public bool GetUserFlag(byte flag)
        {
            // True if any bit of flag is set, so a multi-bit mask needs only one: flag 0x03 with
            // _userFlag 0x02 gives true.
            return ((_userFlag & (flag)) > 0);
        }

        public void SetUserFlag(byte flag, bool enable)
        {
            if (enable)
            {
                _userFlag |= flag;
            }
            else
            {
                // Clears exactly the bits in flag and keeps the rest.
                _userFlag &= (byte)~flag;
            }
        }

        public SchedulerStatus Status
        {
            get
            {
                return _status;
            }
        }

        /// <summary>
        /// Only records the request. It takes effect on the next Execute or UpdateToRequestStatus,
        /// and a later request overwrites an earlier one that was not yet applied.
        /// </summary>
        public void RequestTo(SchedulerStatus newStatus)
        {
            _requestStatus = newStatus;
        }

        /// <summary>
        /// The range checks rely on SchedulerStatus values being ordered, with Ready below Run and
        /// Run not above Stop.
        /// </summary>
        internal void UpdateToRequestStatus()
        {
            switch (_requestStatus)
            {
                case SchedulerStatus.Empty:
                    break;

                case SchedulerStatus.Ready:
                    // Reset exits all clips, unbinds proxy actors and rewinds the timer to CDev
                    // frame 0.
                    this.Reset();
                    _status = SchedulerStatus.Ready;
                    break;

                case SchedulerStatus.Run:
                    if (Status == SchedulerStatus.Quit)
                    {
                        // Recursing with Ready resets a quit schedule, so the Ready check below
                        // then starts it again from the first block instance.
                        RequestTo(SchedulerStatus.Ready);
                        UpdateToRequestStatus();
                    }
                    // Only a fresh start builds block instance 0 and notifies OnStartOfSchedule; a
                    // Run request while stopped resumes without either.
                    if (Status == SchedulerStatus.Ready)
                    {
                        CreateBlock(_resourceData.BlockInstances[0]);
                        OnStartOfSchedule();
                    }
                    _status = SchedulerStatus.Run;
                    break;

                case SchedulerStatus.Stop:
                    // A Stop request from Empty or Ready starts the schedule through the Run path
                    // and leaves it running; only a running schedule is switched to Stop.
                    if (Status <= SchedulerStatus.Ready)
                    {
                        RequestTo(SchedulerStatus.Run);
                        UpdateToRequestStatus();
                    }
                    else if (Status == SchedulerStatus.Run)
                    {
                        _status = SchedulerStatus.Stop;
                    }
                    break;

                case SchedulerStatus.Quit:
                    // End callbacks fire only for a schedule that was running or stopped and had
                    // started; OnAbortOfSchedule comes first when NextBlock had not marked the
                    // end.
                    if (SchedulerStatus.Run <= Status && Status <= SchedulerStatus.Stop)
                    {
                        if (IsSet(_flags, Flags.hasStarted))
                        {
                            if (IsClear(_flags, Flags.hasEnded))
                            {
                                OnAbortOfSchedule();
                            }
                            OnEndOfSchedule();
                        }
                    }
                    _status = SchedulerStatus.Quit;
                    break;
            }
            // Cleared after the switch, including after recursive calls, so each request is
            // applied once.
            _requestStatus = SchedulerStatus.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Disposes the cloned resource data and then destroys it as a Unity object.
                _resourceData.Dispose();
                UnityEngine.Object.Destroy(_resourceData);
            }
        }

        public int CDevFramePerFrame
        {
            get
            {
                return ScheduleTimer.CDevFramePerFrame;
            }
        }

        public int InternalPrecision
        {
            get
            {
                return ScheduleTimer.InternalPrecision;
            }
        }

        /// <summary>
        /// The timer counts CDev frames; the listener callbacks divide by CDevFramePerFrame to turn
        /// them into whole frames.
        /// </summary>
        public ulong CurrentCDevFrame
        {
            get { return _scheduleTimer.CurrentCDevFrame; }
            set { _scheduleTimer.CurrentCDevFrame = value; }
        }

        public int CurrentFrame
        {
            get { return _scheduleTimer.CurrentFrame; }
            set { _scheduleTimer.CurrentFrame = value; }
        }

        public float CurrentFrameFloat
        {
            get { return _scheduleTimer.CurrentFrameFloat; }
        }

        public float Speed
        {
            get { return _scheduleTimer.Speed; }
            set { _scheduleTimer.Speed = value; }
        }

        public bool IsChildSchedule
        {
            get { return IsSet(_flags, Flags.isChildSchedule); }
            set { _flags = SetBool(_flags, Flags.isChildSchedule, value); }
        }

        public bool IsDebugMode
        {
            get { return IsSet(_flags, Flags.isDebugMode); }
            set { _flags = SetBool(_flags, Flags.isDebugMode, value); }
        }

        public ulong StartFrame
        {
            get
            {
                return _startFrame;
            }
            set
            {
                // Stores value minus the sync count, so the block-relative frame, timer minus sync
                // count minus StartFrame, is 0 when value is the current CDev frame: setting 1000
                // with a sync count of 200 stores 800, and 1000 - 200 - 800 = 0.
                _startFrame = value - _syncFrameCount;
            }
        }

        public ulong TimeLineFrame
        {
            get
            {
                // Schedule-wide position that leaves out held time but not the block's StartFrame.
                return CurrentCDevFrame - SyncFrameCount;
            }
        }

        public ulong SyncFrameCount
        {
            get
            {
                return _syncFrameCount;
            }
        }

        public bool IsSync
        {
            get
            {
                return _syncClips.Any();
            }
        }

        public bool IsPlaying
        {
            get
            {
                return Status == SchedulerStatus.Run;
            }
        }

        public void SetNextBlock(string blockName)
        {
            // Linear search by name; the first match wins on duplicate names, and no match leaves
            // -1, which cancels any earlier forced block.
            int blockIndex = -1;
            for (int i = 0; i < _resourceData.Blocks.Length; i++)
            {
                if(_resourceData.Blocks[i].name == blockName)
                {
                    blockIndex = i;
                    break;
                }
            }
            _nextBlockIndex = blockIndex;
        }

        public int GetBlockIndex()
        {
            // -1 while no block instance is active, for example after Reset.
            if (_blockInstance != null)
            {
                return _runBlockIndex;
            }
            return -1;
        }

        public string GetBlockName(int blockIndex)
        {
            return _resourceData.Blocks[blockIndex].name;
        }

        public int GetBlockStartFrame(int blockIndex)
        {
            return _resourceData.Blocks[blockIndex].StartFrame;
        }

        public bool HasNextBlock(int index)
        {
            // An index outside BlockInstances gives false instead of throwing.
            if(index >= 0 && index < _resourceData.BlockInstances.Length)
            {
                return (_resourceData.BlockInstances[index].ConnectionCount > 0) ? true : false;
            }
            return false;
        }

        public object DataPassingWork { get; set; }

        private void SetAbortStatus(AbortStatus status)
        {
            // The first request wins; later calls are ignored until the request is cleared.
            if (_abortStatus == AbortStatus.Empty)
            {
                _abortStatus = status;
            }
        }

        public void AbortSchedule()
        {
            SetAbortStatus(AbortStatus.RequestAbort);
        }

        public AbortStatus AutoSkip
        {
            get
            {
                return _autoSkip;
            }
            set
            {
                _autoSkip = value;
            }
        }

        public void JumpBlock(string blockName)
        {
            // The name is stored even when another request is pending and the jump request itself
            // is ignored.
            _jumpBlockName = blockName;
            SetAbortStatus(AbortStatus.RequestJumpBlock);
        }

        public void FastForwardToScheduleEnd()
        {
            // Acted on when the current block ends; while pending, RunClip releases clips marked
            // IsSkip instead of entering them.
            SetAbortStatus(AbortStatus.RequestFastForward);
        }

        public bool InFastFoward { get { return _abortStatus == AbortStatus.RequestFastForward; } }

        /// <summary>
        /// Clears any pending request, not only a fast-forward.
        /// </summary>
        public void CancelFastFoward() { _abortStatus = AbortStatus.Empty; }

        public IEnumerable<T> GetClipOf<T>() where T : ClipBase
        {
            // Looks only at the clips of the first block.
            return _resourceData.Blocks[0].Clips.OfType<T>();
        }

        public string Name
        {
            get
            {
                return _resourceData.name;
            }
        }

        public void Execute()
        {
            // The requested status is applied before the pause check, so a pause still lets status
            // changes through.
            UpdateToRequestStatus();
            if (_schedulerType == SchedulerType.CutScheduler)
            {
                // The first listener that reports a pause ends this step; only the CutScheduler
                // type asks.
                if (OnIsPauseOfSchedule()) return;
            }

            if (Status != SchedulerStatus.Run)
            {
                return;
            }

            // Replay is rewound before an abort is handled, so an abort in the same step starts
            // from the rewound clip state.
            RequestReplay();

            if (_abortStatus == AbortStatus.RequestAbort)
            {
                // ToAbortSchedule exits running clips and chooses the next block; when none
                // follows, the schedule has quit and the step ends, otherwise it continues in the
                // new block.
                ToAbortSchedule();
                if (Status == SchedulerStatus.Quit)
                {
                    return;
                }
            }

            // 先頭フレームでこのフラグを連続してジャンプできないと初期化がタイミング的に間に合わないので先頭フレームはこのフラグをチェックしない
            // 再生途中でのジャンプはFlags.isCurrentFrameをセットしてあるので一瞬停止してからジャンプするようになる
            OnCurrentFrame();

            if (IsClear(_flags, Flags.hasStarted))
            {
                _flags = Set(_flags, Flags.hasStarted);
                _flags = Clear(_flags, Flags.hasEnded);
            }

            // The catch-up runs at most once per request because the flag is cleared first.
            if (IsSet(_flags, Flags.isCurrentFrame))
            {
                _flags = Clear(_flags, Flags.isCurrentFrame);
                SelectNextBlock(_scheduleTimer.CurrentCDevFrame);
            }
            
            if (IsSync)
            {
                _scheduleTimer.SetAdjustmentTime(0);
            }

            _scheduleTimer.Update();

            // ExecuteBlock returns true once the block's end frame is reached with no sync clip
            // active.
            if (ExecuteBlock()) // ブロック終了チェック
            {
                NextBlock();
            }

            _flags = SetBool(_flags, Flags.prevSyncFlag, IsSync);
        }

        /// <summary>
        /// Running clips are exited and the list emptied before NextBlock, whose abort handling
        /// then either lands on a trailing skip block or ends the schedule.
        /// </summary>
        private void ToAbortSchedule()
        {
            this.CallRunningClipsOnExit(_runningClips);
            NextBlock();
        }

        /// <summary>
        /// Chooses the next block instance from the pending request, then either enters it or ends
        /// the schedule; -1 throughout means no next block.
        /// </summary>
        private void NextBlock()
        {
            int nextTargetBlockInstanceIndex = -1;

            if (_abortStatus == AbortStatus.Empty)
            {
                // Without a request, the block instance's connection decides and listeners may
                // override it.
                nextTargetBlockInstanceIndex = this.OnSelectedNextBlock(_blockInstance.GetNextBlockInstanceIndex());
            }
            else if (_abortStatus == AbortStatus.RequestJumpBlock)
            {
                // Looks up the first block named _jumpBlockName and uses its position in Blocks as
                // the next block instance index.
                nextTargetBlockInstanceIndex = Array.IndexOf(_resourceData.Blocks, _resourceData.Blocks.FirstOrDefault(item => item.name == _jumpBlockName));
            }
            else if (_abortStatus == AbortStatus.RequestFastForward)
            {
                // Fast-forward follows connections, with listener overrides, past every block
                // marked IsIgnoreSkipBlock and stops at the first other block or at -1.
                BlockInstance blockInstance = _blockInstance;
                while (true)
                {
                    nextTargetBlockInstanceIndex = OnSelectedNextBlock(blockInstance.GetNextBlockInstanceIndex());
                    if (nextTargetBlockInstanceIndex == -1)
                    {
                        break;
                    }
                    blockInstance = _resourceData.BlockInstances[nextTargetBlockInstanceIndex];
                    if (!_resourceData.Blocks[blockInstance.BlockIndex].IsIgnoreSkipBlock)
                    {
                        break;
                    }
                }
            }

            // For a request with no next block, when the running block is not a skip block, the
            // last block instance is used if its block is a skip block; otherwise the schedule
            // ends. With three instances, an abort from instance 0 lands on instance 2 when its
            // block has IsSkipBlock.
            if (_nextBlockIndex == -1 && nextTargetBlockInstanceIndex == -1 &&
                (_abortStatus != AbortStatus.Empty) && !_resourceData.Blocks[_runBlockIndex].IsSkipBlock)
            {
                nextTargetBlockInstanceIndex = _resourceData.BlockInstances.Length - 1;
                BlockInstance blockInstance = _resourceData.BlockInstances[nextTargetBlockInstanceIndex];
                if (!_resourceData.Blocks[blockInstance.BlockIndex].IsSkipBlock)
                {
                    nextTargetBlockInstanceIndex = -1;
                }
            }

            if (nextTargetBlockInstanceIndex < 0)
            {
                // The end flag is raised only while the running clips' Exit calls run, so clips
                // can see IsExitClipForEndSchedule then.
                _flags = Set(_flags, Flags.isExitClipForEndSchedule);
                CallRunningClipsOnExit(_runningClips);
                _flags = Clear(_flags, Flags.isExitClipForEndSchedule);
                // Clearing the request and setting hasEnded before Quit means
                // UpdateToRequestStatus fires OnEndOfSchedule without OnAbortOfSchedule.
                _abortStatus = AbortStatus.Empty;
                _flags = Set(_flags, Flags.hasEnded);
                _requestStatus = SchedulerStatus.Quit;
                UpdateToRequestStatus();
            }
            else
            {
                ExecuteNextBlock(nextTargetBlockInstanceIndex);
            }
        }

        /// <summary>
        /// Fast-runs the block from its zero point up to its StartFrame. Each pass runs
        /// ExecuteBlock and then updates the timer, and f grows by one frame's worth of CDev frames
        /// at the current speed. Frames held by sync clips during the loop are subtracted from f,
        /// so held time does not count toward StartFrame. With 100 CDev frames per frame, speed 1
        /// and StartFrame 300, the loop runs three times when nothing holds.
        /// </summary>
        private void SelectNextBlock(ulong frame)
        {
            StartFrame = frame;
            Block block = _resourceData.Blocks[_runBlockIndex];
            ulong syncCount = _syncFrameCount;
            // Truncated to whole CDev frames: 100 per frame at speed 0.5 gives 50.
            ulong frameCount = (ulong)(ScheduleTimer.CDevFramePerFrame * _scheduleTimer.Speed);

            _flags = Set(_flags, Flags.isLoopForNextBlock);

            for (ulong f = 0; (f - (_syncFrameCount - syncCount)) < (ulong)block.StartFrame; f += frameCount)
            {
                ExecuteBlock();
                _scheduleTimer.Update();
            }

            _flags = Clear(_flags, Flags.isLoopForNextBlock);
        }

        /// <summary>
        /// Retires finished clips before new ones start, then reports whether the block is done.
        /// </summary>
        private bool ExecuteBlock()
        {
            ExecuteClip();

            if (IsSync)
            {
                // While held, the whole step is added to the sync count, so the block-relative
                // frame stays put and RunClip is not called.
                _syncFrameCount += (ulong)(ScheduleTimer.CDevFramePerFrame * _scheduleTimer.Speed);
            }
            else
            {
                if (_schedulerType == SchedulerType.CutScheduler)
                {
                    // One step is added to the sync count for the clip that was still due after
                    // the previous RunClip.
                    if (IsSet(_flags, Flags.reserveClip))
                    {
                        _flags = Clear(_flags, Flags.reserveClip);
                        _syncFrameCount += (ulong)(ScheduleTimer.CDevFramePerFrame * _scheduleTimer.Speed);
                    }
                }

                // Block-relative frame: timer minus held frames minus the block's start.
                RunClip((int)(_scheduleTimer.CurrentCDevFrame - _syncFrameCount - StartFrame));
            }
            
            Block block = _resourceData.Blocks[_runBlockIndex];
            
            return IsFinishBlock(block);
        }

        /// <summary>
        /// A block finishes when no sync clip is active and the block-relative frame has reached
        /// EndFrame. The overshoot is added to the sync count so the next block starts on the
        /// boundary: EndFrame 500 and frame 530 add 30. Subclasses may override this test.
        /// </summary>
        protected virtual bool IsFinishBlock(Block block)
        {
            int timeLineFrame = (int)(_scheduleTimer.CurrentCDevFrame - _syncFrameCount - StartFrame);
            bool finishBlock = ((_syncClips.Count == 0) && (block.EndFrame <= timeLineFrame));
            if (finishBlock)
            {
                _syncFrameCount += (ulong)(timeLineFrame - block.EndFrame);
            }

            return finishBlock;
        }

        /// <summary>
        /// Switches the clip array to the chosen block and restarts the clip scan at index 0; clip
        /// statuses are not reset here.
        /// </summary>
        private void CreateBlock(BlockInstance blockInstance)
        {
            _blockInstance = blockInstance;
            _runBlockIndex = _blockInstance.BlockIndex;
            if (_nextBlockIndex != -1)
            {
                _runBlockIndex = _nextBlockIndex;
            }
            _runClipIndex = 0;
            _clipContainer = _resourceData.Blocks[_runBlockIndex].Clips;
            _flags = Set(_flags, Flags.isCurrentFrame);
        }

        private void ExecuteNextBlock(int nextBlockInstanceIndex)
        {
            BlockInstance nextBlockInstance = _resourceData.BlockInstances[nextBlockInstanceIndex];

            // A forced block index or a null instance resets the schedule instead of advancing.
            if (_nextBlockIndex == -1 && nextBlockInstance != null)
            {
                if (IsSet(_flags, Flags.isStopSkipPerBlock))
                {
                    _flags = Clear(_flags, Flags.isStopSkipPerBlock);
                    CancelFastFoward();
                }
                // Listeners hear the block end before the switch, with the next block's indices.
                OnEndOfBlock(nextBlockInstance.BlockIndex, nextBlockInstanceIndex);
                CreateBlock(nextBlockInstance);
                // The catch-up is done here, and one step of the new block runs, inside the same
                // Execute instead of waiting for the next call.
                _flags = Clear(_flags, Flags.isCurrentFrame);
                SelectNextBlock(_scheduleTimer.CurrentCDevFrame);
                ExecuteBlock();
                // The jump request is cleared once the block named by JumpBlock is entered.
                if (_abortStatus == AbortStatus.RequestJumpBlock && _jumpBlockName == _resourceData.Blocks[nextBlockInstance.BlockIndex].name)
                {
                    CancelFastFoward();
                }
            }
            else
            {
                Reset();
            }
        }

        /// <summary>
        /// Only moves the timer and sets the flag; clip state is rewound by RequestReplay on the
        /// next running Execute.
        /// </summary>
        public void Replay(int startCDevFrame)
        {
            _flags = Set(_flags, Flags.isReplay);
            CurrentCDevFrame = (ulong)startCDevFrame;
        }

        /// <summary>
        /// Exits running clips in Run status with Normal or Auto sub-status, except Auto clips
        /// marked IsRunOnce, which keep running. Sync clips are dropped without Exit. Clip statuses
        /// of the current block are reset to Wait except run-once ones, and the sync count and clip
        /// index return to 0 so RunClip scans the block from its first clip.
        /// </summary>
        private void RequestReplay()
        {
            if (IsClear(_flags, Flags.isReplay)) return;
            
            ClipParameter clipParameter = new ClipParameter(this);
            // The next node is read before Remove so the walk continues after a removal.
            for (var item = _runningClips.First; item != null;)
            {
                var nextNode = item.Next;
                var clip = item.Value;
                if (clip.Status == ClipStatus.Run && (clip.SubStatus == ClipSubStatus.Normal || clip.SubStatus == ClipSubStatus.Auto))
                {
                    if (clip.IsRunOnce == false || clip.SubStatus != ClipSubStatus.Auto)
                    {
                        clip.Exit(clipParameter);
                        clip.Release(clipParameter);
                        _runningClips.Remove(item);
                    }
                }

                item = nextNode;
            }

            _syncClips.Clear();

            ReleaseClip();
            ResetClips(true);

            _syncFrameCount = 0;

            _runClipIndex = 0;

            _flags = Clear(_flags, Flags.reserveClip);
            _flags = Clear(_flags, Flags.isReplay);
        }

        /// <summary>
        /// Marks every clip in every block as not executed so run-once clips can play again, exits
        /// running and sync clips with the exit flags raised, unbinds proxy actors, and returns to
        /// Ready at CDev frame 0 with the catch-up pending. _runBlockIndex and _clipContainer are
        /// kept until the next CreateBlock.
        /// </summary>
        public void Reset()
        {
            foreach (Block block in _resourceData.Blocks)
            {
                foreach (ClipBase clip in block.Clips)
                {
                    clip.IsExecuted = false;
                }
            }
            
            _blockInstance = null;

            // The end-schedule flag is raised during these exits only when the schedule had
            // already ended.
            _flags = SetBool(_flags, Flags.isExitClipForEndSchedule, IsSet(_flags, Flags.hasEnded));
            _flags = Set(_flags, Flags.isExitClipForExitSchedule);
            CallRunningClipsOnExit(_runningClips);
            CallRunningClipsOnExit(_syncClips);

            if(_resourceData != null)
            {
                // Only queues the proxy actors; ReleaseClip just below calls Unbind on each and
                // empties the queue.
                UnbindProxyActors();
            }

            ReleaseClip();

            _flags = Clear(
                _flags,
                Flags.isExitClipForEndSchedule |
                Flags.isExitClipForExitSchedule |
                Flags.isStopSkipPerBlock);

            // Any pending request is dropped, so a Ready request applied through Reset does not
            // run again.
            _requestStatus = SchedulerStatus.Empty;
            _status = SchedulerStatus.Ready;

            _flags = Clear(
                _flags,
                Flags.hasStarted |
                Flags.hasEnded |
                Flags.reserveClip);
            _flags = Set(_flags, Flags.isCurrentFrame);

            _scheduleTimer.CurrentCDevFrame = 0;
            _syncFrameCount = 0;
        }

        /// <summary>
        /// Exits both clip lists and then unbinds any queued proxy actors.
        /// </summary>
        internal void CallRunningClipsOnExit()
        {
            CallRunningClipsOnExit(_runningClips);
            CallRunningClipsOnExit(_syncClips);
            ReleaseClip();
        }

        /// <summary>
        /// Exits and releases clips in Run status other than Sync sub-status; the list is emptied
        /// in every case, so sync clips and clips in other statuses are dropped without Exit.
        /// </summary>
        private void CallRunningClipsOnExit(LinkedList<ClipBase> clips)
        {
            ClipParameter clipParameter = new ClipParameter(this);
            for (LinkedListNode<ClipBase> item = clips.First; item != null; item = item.Next)
            {
                ClipBase clip = item.Value;
                if (clip.Status == ClipStatus.Run && clip.SubStatus != ClipSubStatus.Sync)
                {
                    clip.Exit(clipParameter);
                    clip.Release(clipParameter);
                }
            }
            clips.Clear();
        }

        /// <summary>
        /// Binds each proxy actor to the app actor named by its RealActorName; proxies with no
        /// match stay unbound.
        /// </summary>
        private void BindProxyActors()
        {
            for (int i = 0; i < _actors.Length; i++)
            {
                var proxyActor = _actors[i] as ProxyActor;
                if (proxyActor != null)
                {
                    BindProxyActor(proxyActor);
                }
            }
        }

        private void UnbindProxyActors()
        {
            for (int i = 0; i < this._actors.Length; i++)
            {
                var proxyActor = _actors[i] as ProxyActor;
                if (proxyActor != null)
                {
                    UnbindProxyActor(proxyActor);
                }
            }
        }
        
        /**
        プロキシアクターをバインドしきれた場合は true を返します
        */
        private bool BindProxyActor(ProxyActor proxyActor)
        {
            // Looks up the app actor by name through the app actor manager; null means no match.
            AppActor appActor = AppManager._i.appActorManager.FindActor(proxyActor.RealActorName);
            
            if( appActor != null )
            {
                proxyActor.Bind(appActor);
            }

            return appActor != null;
        }

        //========================================
        // アンバインドアクター削除で走る系
        //========================================
        /**
        プロキシアクターのバインドを解除します
        @retval true 通常
        */
        private bool UnbindProxyActor(ProxyActor proxyActor)
        {
            _unbindActors.Add(proxyActor);

            return true;
        }

        private void InitializeUnbindActorContainer()
        {
            _unbindActors.Clear();
            _unbindActors.Capacity = 32;
        }

        private void RemoveUnbindActorContainer()
        {
            for (int i = 0; i < _unbindActors.Count; i++)
            {
                _unbindActors[i].Unbind();
            }

            _unbindActors.Clear();
        }


        /**
        アンバインドしたプロキシアクターに使われているクリップの OnExit を呼びます
        @return 呼んだクリップの数を返します
        */
        private int CallOnExitClipsOnUnbindActor()
        {
            int count = 0;
            ClipParameter clipParameter = new ClipParameter(this);
            for (int i = 0; i < _unbindActors.Count; i++)
            {
                var proxyActor = _unbindActors[i];
                for (LinkedListNode<ClipBase> item = _runningClips.First; item != null;)
                {
                    var nextNode = item.Next;
                    var clip = item.Value;
                    if (object.ReferenceEquals(_actors[clip.actorIndex], proxyActor))
                    {
                        clip.Exit(clipParameter);
                        clip.Release(clipParameter);
                        _runningClips.Remove(item);
                        count += 1;
                    }
                    item = nextNode;
                }
            }
            return count;
        }
        //--------------------

        private bool IsRunClip(long frame)
        {
            if (_clipContainer == null) return false;
            int clipContainerCount = _clipContainer.Length;
            if (_runClipIndex < clipContainerCount)
            {
                ClipBase clip = _clipContainer[_runClipIndex];

                if (frame >= clip.BeginFrame)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Enters every clip due at frame, in array order, collecting them in s_runClips, then
        /// idles each once and files it as finished, running or sync. The outer loop repeats when a
        /// Sync clip exits during the call, so clips after it can start in the same step.
        /// </summary>
        private void RunClip(long frame)
        {
            if (_clipContainer == null) return;
            int clipContainerCount = _clipContainer.Length;
            ClipParameter clipParameter = new ClipParameter(this);
            s_runClips.Clear();
            bool run = false;
            // Read once, so a change to the flag during this call takes effect next time.
            bool isEnableCreateClipFlagValid = IsSet(_flags, Flags.enableCreateClip);
            while (!run)
            {
                run = true;
                // Begin frame of the first unconsidered clip, or 0 when the scan is at the end.
                long runFrame = 0;
                if (_runClipIndex < clipContainerCount)
                {
                    runFrame = _clipContainer[_runClipIndex].BeginFrame;
                }

                // Clipの作成
                int runClipIndex = _runClipIndex;
                for (; runClipIndex < clipContainerCount; runClipIndex++)
                {
                    ClipBase clip = _clipContainer[runClipIndex];

                    if (clip == null)
                    {
                        string blockName = _resourceData.Blocks[_runBlockIndex].name;
                        continue;
                    }

                    // The first clip not yet due ends the scan.
                    if (frame >= clip.BeginFrame)
                    {
                        if (!isEnableCreateClipFlagValid && clip.GetValidEnableCreateClipFlag())
                        {
                            continue;
                        }

                        if (_enableCreateClipKey != 0 && !clip.CheckCreateClipByKey(_enableCreateClipKey))
                        {
                            continue;
                        }

                        // When the scan reaches a later begin frame, collected clips that would
                        // have ended by then, or are killed, are idled, exited and released before
                        // later clips enter. With clip A spanning 0 to 10 and clip B beginning at
                        // 20, both due at frame 25, A is finished before B enters.
                        if (_schedulerType == SchedulerType.CutScheduler)
                        {
                            if (runFrame < clip.BeginFrame)
                            {
                                runFrame = clip.BeginFrame;
                                for (int i = 0; i < s_runClips.Count;)
                                {
                                    ClipBase runClip = s_runClips[i];
                                    ClipSubStatus runClipSubStatusOld = runClip.SubStatus;
                                    if (((runFrame >= runClip.EndFrame && (runClip.Status == ClipStatus.Run || runClip.Status == ClipStatus.Initial) && runClip.SubStatus == ClipSubStatus.Normal)) || runClip.IsKilled)
                                    {
                                        runClip.Idle(clipParameter);
                                        runClip.Exit(clipParameter);
                                        runClip.Release(clipParameter);
                                        s_runClips.RemoveAt(i);
                                        // A Sync clip ending here frees the timeline, so the outer
                                        // loop scans again.
                                        if (runClipSubStatusOld == ClipSubStatus.Sync)
                                        {
                                            run = false;
                                        }
                                    }
                                    else
                                    {
                                        i += 1;
                                    }
                                }
                            }
                        }

                        // Only clips in Wait or Release status are entered; clips in other
                        // statuses are skipped without moving the scan's start.
                        if (clip.Status == ClipStatus.Wait || clip.Status == ClipStatus.Release)
                        {
                            if (this.InFastFoward && clip.IsSkip)
                            {
                                clip.Status = ClipStatus.Release;  //要するにスキップ
                                continue;
                            }

                            // 早送り中ではないNoSkipClipがたまったアクターを再生しようとしている場合読み込まないようにしないとfixedFrameCount = 2で正常にスキップされない
                            if (clip.IsNoneSkip && this.InFastFoward == false) 
                            {
                                clip.Status = ClipStatus.Release;
                                continue;
                            }

                            // An executed run-once clip is passed over until Reset clears
                            // IsExecuted.
                            if (clip.IsExecuted && clip.IsRunOnce)
                            {
                                continue;
                            }

                            clip.IsExecuted = true;
                            // How late the clip starts: at frame 25 a clip beginning at 20 gets an
                            // interval of 5.
                            clipParameter.Interval = frame - clip.BeginFrame;
                            clip.Enter(clipParameter);
                            s_runClips.Add(clip);
                            // A Sync clip stops the scan after itself, and the next call resumes
                            // with the clip that follows it.
                            if (clip.SubStatus == ClipSubStatus.Sync)
                            {
                                runClipIndex += 1;
                                break;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                _runClipIndex = (short)runClipIndex;
                if (_schedulerType == SchedulerType.CutScheduler)
                {
                    // Marks that a due clip was left behind, so the next non-held ExecuteBlock
                    // adds one step to the sync count.
                    _flags = SetBool(_flags, Flags.reserveClip, IsRunClip(frame));
                }
                for (int i = 0; i < s_runClips.Count; i++)
                {
                    ClipBase runClip = s_runClips[i];
                    ClipSubStatus runClipSubStatusOld = runClip.SubStatus;
                    runClip.Idle(clipParameter);
                    // A Normal clip that has run its full length, EndFrame minus BeginFrame, or
                    // any killed clip is exited right after its first idle.
                    if ((runClip.Count >= runClip.EndFrame - runClip.BeginFrame && runClip.Status == ClipStatus.Run && runClipSubStatusOld == ClipSubStatus.Normal) || runClip.IsKilled)
                    {
                        runClip.Exit(clipParameter);
                        runClip.Release(clipParameter);
                        if (runClipSubStatusOld == ClipSubStatus.Sync)
                        {
                            run = false;
                        }
                    }
                    else if (runClipSubStatusOld == ClipSubStatus.Sync)
                    {
                        // A sync clip's late start is added to the sync count, pulling the
                        // block-relative frame back to the clip's begin frame: at frame 25 a clip
                        // beginning at 20 adds 5.
                        _syncClips.AddLast(runClip);
                        _syncFrameCount += (ulong)frame - (ulong)(runClip.BeginFrame);
                    }
                    else
                    {
                        _runningClips.AddLast(runClip);
                    }
                }
            }
        }

        /// <summary>
        /// Idles running clips and retires finished or killed ones, exits clips of queued unbound
        /// actors, then idles sync clips and retires each that has gone back to Run with Normal
        /// sub-status, which lets the timeline resume.
        /// </summary>
        private void ExecuteClip()
        {
            ClipParameter clipParameter = new ClipParameter(this);
            for (LinkedListNode<ClipBase> item = _runningClips.First, nextItem = null; item != null; item = nextItem)
            {
                nextItem = item.Next;
                ClipBase clip = item.Value;
                clip.Idle(clipParameter);
                if ((clip.Count >= clip.EndFrame - clip.BeginFrame && clip.Status == ClipStatus.Run && clip.SubStatus == ClipSubStatus.Normal) || clip.IsKilled)
                {
                    clip.Exit(clipParameter);
                    clip.Release(clipParameter);
                    _runningClips.Remove(item);
                }
            }

            CallOnExitClipsOnUnbindActor();

            for (LinkedListNode<ClipBase> item = _syncClips.First, nextItem = null; item != null; item = nextItem)
            {
                nextItem = item.Next;
                ClipBase clip = item.Value;
                clip.Idle(clipParameter);
                if (clip.Status == ClipStatus.Run && clip.SubStatus == ClipSubStatus.Normal)
                {
                    clip.Exit(clipParameter);
                    clip.Release(clipParameter);
                    _syncClips.Remove(item);
                }
            }
        }

        /// <summary>
        /// Unbinds queued proxy actors and empties the queue.
        /// </summary>
        private void ReleaseClip()
        {
            RemoveUnbindActorContainer();
        }

        /// <summary>
        /// Resets only the current block's clips to Wait; with isLeaveRunOnceClip true, run-once
        /// clips keep their status.
        /// </summary>
        private void ResetClips(bool isLeaveRunOnceClip)
        {
            if (_clipContainer == null) return;

            if (isLeaveRunOnceClip)
            {
                for (int i = 0; i < _clipContainer.Length; i++)
                {
                    ClipBase clip = _clipContainer[i];
                    if (clip.IsRunOnce == false)
                    {
                        clip.Status = ClipStatus.Wait;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _clipContainer.Length; i++)
                {
                    _clipContainer[i].Status = ClipStatus.Wait;
                }
            }
        }

        public Vector3 RootRotation
        {
            get
            {
                return _rootRotation;
            }
            set
            {
                _rootRotation = value;
            }
        }

        public Vector3 RootTranslation
        {
            get
            {
                return _rootTranslation;
            }
            set
            {
                _rootTranslation = value;
            }
        }
        
        /// <summary>
        /// Adds a listener unless it is already attached, in which case it returns false; listeners
        /// are called in attach order.
        /// </summary>
        public bool AttachEventListener(ISchedulerListener listener)
        {
            bool isSuccess;

            do{
                if (_eventListeners.Contains(listener))
                {
                    isSuccess = false;
                    break;
                }

                _eventListeners.Add(listener);
                isSuccess = true;
            } while(false);

            return isSuccess;
        }
        
        public bool DetachEventListener(ISchedulerListener listener)
        {
            return _eventListeners.Remove(listener);
        }

        private void InitializeAllEventListener()
        {
            _eventListeners.Clear();
            _eventListeners.Capacity = 8;
        }

        private void RemoveAllEventListener()
        {
            _eventListeners.Clear();
        }


        private bool FindEventListener(ISchedulerListener listener)
        {
            return _eventListeners.Contains(listener);
        }

        private void OnStartOfSchedule()
        {
            // Whole frames excluding held time, truncated: CDev frame 1050, sync count 50 and 100
            // per frame give 10.
            uint timeLineFrame = (uint)((_scheduleTimer.CurrentCDevFrame - SyncFrameCount) / (ulong)ScheduleTimer.CDevFramePerFrame);
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnStartOfSchedule(this, timeLineFrame);
            }
        }

        private void OnEndOfSchedule()
        {
            uint timeLineFrame = (uint)((_scheduleTimer.CurrentCDevFrame - SyncFrameCount) / (ulong)ScheduleTimer.CDevFramePerFrame);
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnEndOfSchedule(this, timeLineFrame);
            }
        }

        private void OnEndOfBlock(int nextBlockIndex, int nextBlockInstanceIndex)
        {
            uint timeLineFrame = (uint)((_scheduleTimer.CurrentCDevFrame - SyncFrameCount) / (ulong)ScheduleTimer.CDevFramePerFrame);
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnEndOfBlock(this, timeLineFrame, nextBlockIndex, nextBlockInstanceIndex);
            }
        }

        private void OnCurrentFrame()
        {
            uint timeLineFrame = (uint)((_scheduleTimer.CurrentCDevFrame - SyncFrameCount) / (ulong)ScheduleTimer.CDevFramePerFrame);
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnCurrentFrame(this, timeLineFrame);
            }
        }
        
        private void OnAbortOfSchedule()
        {
            uint timeLineFrame = (uint)((_scheduleTimer.CurrentCDevFrame - SyncFrameCount) / (ulong)ScheduleTimer.CDevFramePerFrame);
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnAbortOfSchedule(this, timeLineFrame);
            }
        }
        
        /// <summary>
        /// Each listener receives the original index and the last listener's answer wins; with no
        /// listeners the index comes back unchanged.
        /// </summary>
        private int OnSelectedNextBlock(int nextBlockInstance)
        {
            int selectedNextBlockInstance = nextBlockInstance;
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                selectedNextBlockInstance = _eventListeners[i].OnSelectedNextBlock(this, nextBlockInstance);
            }
            return selectedNextBlockInstance;
        }

        /// <summary>
        /// The first listener reporting a pause wins, and later listeners are not asked.
        /// </summary>
        private bool OnIsPauseOfSchedule()
        {
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                if (_eventListeners[i].OnIsPauseOfSchedule(this))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnReceiveParentData(object data)
        {
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnReceiveParentData(this, data);
            }
        }

        private void OnReleaseOfSchedule()
        {
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnReleaseOfSchedule(this);
            }
        }

        private void OnAfterReleaseOfSchedule()
        {
            for (int i = 0; i < _eventListeners.Count; i++)
            {
                _eventListeners[i].OnAfterReleaseOfSchedule(this);
            }
        }

        /// <summary>
        /// Skips ahead with two Execute calls while clip creation is disabled for flagged clips:
        /// the first at speed 0 applies requests and any catch-up, and the second at a speed sized
        /// to the remaining distance. One frame's worth is taken off first, so with 100 per frame a
        /// shortcut of 1000 gives 900 and speed 9. A shortcut shorter than one frame returns
        /// without changes. Speed ends at 1.0 whatever it was before.
        /// </summary>
        protected void SetShortCutInFrameImpl(int shortCutFrame)
        {
            shortCutFrame = shortCutFrame - CDevFramePerFrame;

            if (shortCutFrame < 0) return;

            _flags = Clear(_flags, Flags.enableCreateClip);
            this.Speed = 0.0f;
            Execute();
            this.Speed = (float)(shortCutFrame) / (float)ScheduleTimer.CDevFramePerFrame;

            Execute();
            this.Speed = 1.0f;
            _flags = Set(_flags, Flags.enableCreateClip);
        }

        protected Block GetBlock(int index)
        {
            return _resourceData.Blocks[index];
        }
    }
}
