/*
 * On entry, passes number to the battle actor behind the proxy at actorIndex through
 * AddShortCutOutNumber. The default of -1 is passed as is if the field is left unset.
 */
using UnityEngine;
using Ixrelin.Renderer;
using Ixrelin.Battle;

namespace Ixrelin.Scheduler
{
    /// <summary>
    /// バトル時に瞬間解除させたい組み合わせ
    /// </summary>
    public class BattleMotionShortCutOutClip : ClipBase
    {
        public int number = -1;
        
        protected override void OnEnter( ClipParameter clipParameter )
        {
            ProxyActor proxyActor = clipParameter.GetActor( actorIndex ) as ProxyActor;
            if( proxyActor )
            {
                var battleActor = proxyActor.GetBattleActor();
                if (battleActor != null)
                {
                    battleActor.AddShortCutOutNumber(number);
                }
            }
        }
    }
}
