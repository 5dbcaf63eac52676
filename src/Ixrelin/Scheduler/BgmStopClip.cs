/*
 * Stops the cut scene BGM layer with a fade interval taken from the clip's length, divided by the
 * time event scale while skipping, and marks itself killed after this one call.
 */
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
    public class BgmStopClip : ResizableClip
    {
        protected override void OnEnter(ClipParameter clipParameter)
        {
            int interval = (EndFrame - BeginFrame) * 1000 / ScheduleTimer.InternalPrecision;
            if (CutScenePlayer.Instance.IsSkipping())
            {
                interval = (int)(interval / App.Api.GetTimeEventScale());
            }
            Ixrelin.Sound.Api.StopBgm(BgmManager.BgmLayer.Bgm_CutScene, interval);
            IsKilled = true;
        }
    }
}
