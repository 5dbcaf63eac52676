using Ixrelin.Gui;
using Ixrelin.Sound;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// ローディング解除のクリップ
    /// </summary>
    public class EndLoadingClip : ClipBase
    {
        public EndLoadingClip()
        {
        }

        /// <summary>
        /// Clears loading state on entry: removes the TopLevel and LoadCutScene delayed loading
        /// icons, hides the billboard, and brings field sound volume back to 1.0 over
        /// FIELDSOUND_FADE_TIME.
        /// </summary>
        protected override void OnEnter(ClipParameter clipParameter)
        {
            Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.TopLevel, "TopLevel");
            Gui.Api.ShowHideBillboard(false);
            Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.Resource, "LoadCutScene");
			
			Sound.Api.SetFieldSoundVolume( 1.0f, Sound.Api.FIELDSOUND_FADE_TIME, false);
        }
    }
}
