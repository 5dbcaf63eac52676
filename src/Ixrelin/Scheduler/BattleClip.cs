/*
 * A one-shot clip that routes a battle event for the actor at actorIndex when entered. The
 * FairyEffect type goes straight to the battle manager. Every other type passes the clip itself,
 * so the receiver can read type and intParam, to the proxy's battle actor, or to the proxy when it
 * has no battle actor.
 */
using UnityEngine;
using Ixrelin.Renderer;
using Ixrelin.Battle;

namespace Ixrelin.Scheduler
{
    //-----------------------------------------------
    // バトルクリップ(attach等)
    //-----------------------------------------------
    public class BattleClip : ClipBase
    {
        public enum Type
        {
            Weapon0Attach,
            Weapon1Attach,
            FairyEffect,
            WeaponActive,
            CollisionOn,
            CollisionOff,
        }
        public Type type;
        public int intParam; // Type.WeaponActiveのときは、1 or 0

        protected override void OnEnter( ClipParameter clipParameter )
        {
            ProxyActor proxyActor = clipParameter.GetActor( actorIndex ) as ProxyActor;
            if( proxyActor )
            {
                // FairyEffect still needs the actor at actorIndex to be a ProxyActor, although the
                // actor is not otherwise used.
                if( type == Type.FairyEffect )
                {
                    BattleManager.Instance.OnFairyEffect();
                }
                else
                {
                    var battleActor = proxyActor.GetBattleActor();
                    if (battleActor != null)
                    {
                        battleActor.OnEnterBattleClip(this);
                    }
                    else
                    {
                        proxyActor.OnEnterBattleClip(this);
                    }
                }
            }
        }
    }
}
