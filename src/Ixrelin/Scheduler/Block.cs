/*
 * A ScriptableObject describing one scheduler block: its frame range, the clips it owns and the
 * flags that control skipping. Disposing it destroys every clip in Clips.
 */
using UnityEngine;
using System;

namespace Ixrelin.Scheduler
{
    public class Block : ScriptableObject, IDisposable
    {
        [Flags]
        public enum BlockFlags
        {
            /// <summary>
            /// The two flags are independent bits, and each property below tests only its own bit.
            /// </summary>
            SkipBlock = 1 << 0,
            IgnoreSkipBlock = 1 << 1,
        }

        public int StartFrame;
        public int EndFrame;
        public ClipBase[] Clips;
        public BlockFlags Flags;

        public bool IsIgnoreSkipBlock
        {
            get
            {
                return (Flags & BlockFlags.IgnoreSkipBlock) == BlockFlags.IgnoreSkipBlock;
            }
        }

        public bool IsSkipBlock
        {
            get
            {
                return (Flags & BlockFlags.SkipBlock) == BlockFlags.SkipBlock;
            }
        }

        public void Dispose()
        {
            foreach (var clip in Clips)
            {
                Destroy(clip);
            }
        }
    }
}
