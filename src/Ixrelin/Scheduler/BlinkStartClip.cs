/*
 * Starts blinking on the clip's actor when the clip begins: it looks up a FacialController on the
 * proxy's own game object and calls StartBlink, and does nothing if the proxy or the component is
 * missing.
 */
using UnityEngine;
using Ixrelin.Motion;
using Ixrelin.Scheduler;
using Ixrelin.Cinema;

namespace Ixrelin.Scheduler
{
    //----------------------------------------------------------------
    /// <summary>
    /// 瞬きを開始させる
    /// </summary>
    public class BlinkStartClip : ClipBase
    {
        //----------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BlinkStartClip()
        {
        }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ開始時の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnEnter(ClipParameter clipParameter)
        {
            // The base OnEnter runs first, so this override adds the blink without skipping the
            // base handler's work.
            base.OnEnter(clipParameter);
            ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
            if (null != actor)
            {
                FacialController facialController = 
                    actor.OwnGameObject.GetComponent<FacialController>();
                if (null != facialController)
                {
                    facialController.StartBlink();
                }
            }
        }
    }
}
