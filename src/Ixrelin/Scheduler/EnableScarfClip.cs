/*
 * On entry, turns scarf physics on or off for the clip's actor from the enable field; a missing
 * proxy leaves everything as it was.
 */
using Ixrelin.Scheduler;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// スカーフの物理演算のオンオフのクリップ
    /// </summary>
    public class EnableScarfClip : ClipBase
    {
        /// <summary>
        /// Defaults to true, so an unedited clip turns the scarf on.
        /// </summary>
        public bool enable = true;

        //----------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EnableScarfClip()
        {
        }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ開始時の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnEnter(ClipParameter clipParameter)
        {
            ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
            if (null != actor)
            {
                actor.EnableScarf(enable);
            }
        }
    }
}
