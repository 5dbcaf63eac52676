/*
 * Loads or plays the named BGM on the cut scene layer when entered. It then holds SubStatus at
 * Auto until no BGM is loading, after which SubStatus returns to Normal.
 */
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
    public class BgmClip : ClipBase
    {
        public string bgmName;

        public int crossFadeFrame;

        public bool LoadOnly = true;

        protected override void OnEnter(ClipParameter clipParameter)
        {
            // Converts the cross-fade length from frames with integer math; multiplying before
            // dividing keeps early truncation from losing the fractional part.
            int crossFade = crossFadeFrame * ScheduleTimer.CDevFramePerFrame * 1000 / ScheduleTimer.InternalPrecision ;

            if (LoadOnly)
            {
                Ixrelin.Sound.Api.LoadBgm(BgmManager.BgmLayer.Bgm_CutScene, bgmName, crossFade, 1f);
            }
            else
            {
                Ixrelin.Sound.Api.PlayBgm(BgmManager.BgmLayer.Bgm_CutScene, bgmName, crossFade, 1f);
            }
            this.SubStatus = ClipSubStatus.Auto;
        }

        protected override void OnIdle(ClipParameter clipParameter)
        {
            // IsBgmLoading is checked on each idle until it reports false, so any BGM still
            // loading keeps this clip in Auto.
            if (this.SubStatus == ClipSubStatus.Auto)
            {
                if (!Ixrelin.Sound.Api.IsBgmLoading())
                {
                    this.SubStatus = ClipSubStatus.Normal;
                }
            }
        }
    }
}
