/*
 * On entry, creates the GuiCinemaControler cinema controller GUI, except when App.Api.IsGDCMode()
 * returns true.
 */
using Ixrelin.Gui;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// 早送りボタンのクリップ
    /// </summary>
    public class FastForwardButtonClip : ClipBase
    {

        public FastForwardButtonClip()
        {
        }

        protected override void OnEnter(ClipParameter clipParameter)
        {
            if(false == App.Api.IsGDCMode())
            {
                Gui.Api.CreateCinemaController<GuiCinemaControler>();
            }
        }
    }
}
