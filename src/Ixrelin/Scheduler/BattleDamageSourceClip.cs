/*
 * On entry, creates the damage source named by damageSourceId for the proxy actor's battle actor,
 * aimed at that actor's current ability target at a zero position. Nothing happens without a proxy
 * or a battle actor.
 */
using UnityEngine;
using Ixrelin.Renderer;
using Ixrelin.Battle;

namespace Ixrelin.Scheduler
{
    //ダメージソースのタイマー処理もあるので、ResizableClipにしておく
    public class BattleDamageSourceClip : ResizableClip
    {
        //	リソース名
        public string					damageSourceId = "?";

        protected override void OnEnter( ClipParameter clipParameter )
        {
            ProxyActor proxyActor = clipParameter.GetActor( this.actorIndex ) as ProxyActor;
            if( proxyActor )
            {
                var battleActor = proxyActor.GetBattleActor();
                if (battleActor != null)
                {
                    BattleManager.Instance.CreateDamageSource(
                        damageSourceId, battleActor, battleActor.AbilityTargetActor,
                        Vector3.zero, null, false, false);
                }
            }
        }
    }
}
