using UnityEngine;

namespace Ixrelin.Scheduler
{
    public class ClipSyncClip : HasTargetClipBase
    {
        public ClipSyncClip()
        {
        }

        protected override void OnEnter(ClipParameter clipParameter)
        {
            // Starts in Sync so the scheduler holds here from the very first frame.
            SubStatus = ClipSubStatus.Sync;
        }

        protected override void OnIdle(ClipParameter clipParameter)
        {
            SubStatus = ClipSubStatus.Normal;
            for(int i = 0; i < TargetClips.Length; ++i)
            {
                // The hold lasts until every target clip has reached End (set by Exit) or a later status.
                if(TargetClips[i].Status < ClipStatus.End)
                {
                    SubStatus = ClipSubStatus.Sync;
                    break;
                }
            }
        }
    }
}
