/*
 * On entry, asks the battle actor behind the proxy at actorIndex to end its action. Without a
 * proxy or a battle actor, the clip does nothing.
 */
using UnityEngine;
using Ixrelin.Renderer;
using Ixrelin.Battle;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// カットシーンにより動いた味方がターン終了を知らせる
    /// </summary>
    public class BattleTurnEndClip : ClipBase
    {
        protected override void OnEnter( ClipParameter clipParameter )
        {
            ProxyActor proxyActor = clipParameter.GetActor( actorIndex ) as ProxyActor;
            if( proxyActor )
            {
                var battleActor = proxyActor.GetBattleActor();
                if (battleActor != null)
                {
                    battleActor.RequestActionEnd();
                }
            }
        }
    }
}
