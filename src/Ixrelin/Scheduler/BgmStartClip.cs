/*
 * Starts the cut scene BGM layer with a fade interval taken from the clip's length, then marks
 * itself killed so it acts only once.
 */
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
    public class BgmStartClip : ResizableClip
    {
        protected override void OnEnter(ClipParameter clipParameter)
        {
            int interval = (EndFrame - BeginFrame) * 1000 / ScheduleTimer.InternalPrecision;
            if (CutScenePlayer.Instance.IsSkipping())
            {
                // While the cut scene is skipping, the interval is divided by the time event
                // scale.
                interval = (int)(interval / App.Api.GetTimeEventScale());
            }
            Ixrelin.Sound.Api.StartBgm(BgmManager.BgmLayer.Bgm_CutScene, interval, 1f);
            IsKilled = true;
        }
    }
}
