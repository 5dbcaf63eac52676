/*
 * On entry, activates the light manager's background context and sets its exposure from the clip;
 * the value stays in place after the clip ends.
 */
using Ixrelin.Renderer;

namespace Ixrelin.Scheduler
{
    #region Behind Context Clip

    /// <summary>
    /// 背景系コンテキストクリップ
    /// </summary>
    public class BehindContextClip : ClipBase
    {
        public float Exposure = 1.0f;

        protected override void OnEnter(ClipParameter clipParameter)
        {
            var manager = CutScenePlayer.Instance.LightManager;
            var behindContext = manager.BehindContext;

            behindContext.gameObject.SetActive( true );
            behindContext.SetExposure(this.Exposure);
        }
    }

    #endregion
}
