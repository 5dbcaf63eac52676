/*
 * A resizable scheduler clip that spawns a battle action effect on entry and winds it down on
 * exit. OnEnter looks up the proxy actor at actorIndex and gets its battle actor. It picks the
 * character or one of its two weapon objects as the attach target, maps the resource id through
 * the actor's name replacement, and keeps the returned handle. OnExit uses that handle to turn
 * effect looping off and stop any sound.
 */
using UnityEngine;
using Ixrelin.Sound;
using Ixrelin.Effect;
using Ixrelin.Battle;

namespace Ixrelin.Scheduler
{
    public class ActionEffectClip : ResizableClip
    {
        public enum AttachObjectType
        {
            Chara,
            Weapon0,
            Weapon1,
            /// <summary>
            /// Max is not a real target; if it is set, it falls through the default label to the
            /// character branch.
            /// </summary>
            Max
        };
        //	リソース名
        public string					id;
        // アタッチ先のオブジェクトの種類
        public AttachObjectType         attachObjectType = AttachObjectType.Chara;

        /// <summary>
        /// Written by OnEnter and read by OnExit, so OnExit depends on OnEnter having run for the
        /// same clip.
        /// </summary>
        private BattleActor.ActionEffectHandle actionEffectHandle;

        protected override void OnEnter( ClipParameter clipParameter )
        {
            ProxyActor proxyActor = clipParameter.GetActor( this.actorIndex ) as ProxyActor;
            if( proxyActor )
            {
                BattleActor battleActor = proxyActor.GetBattleActor();
                if (battleActor != null)
                {
                    GameObject gameObj = null;
                    switch( attachObjectType )
                    {
                        default:
                        case AttachObjectType.Chara:
                            gameObj = battleActor.chara.gameObject;
                            break;
                        case AttachObjectType.Weapon0:
                            var weapon0 = battleActor.GetWeaponGameObject( 0 );
                            // When the weapon object is missing, gameObj stays null and the effect
                            // is created with a null attach target.
                            if( weapon0 )
                            {
                                gameObj = weapon0.transform.gameObject;
                            }
                            break;
                        case AttachObjectType.Weapon1:
                            var weapon1 = battleActor.GetWeaponGameObject( 1 );
                            if( weapon1 )
                            {
                                gameObj = weapon1.transform.gameObject;
                            }
                            break;
                    }
                    // エフェクトを作成、再生
                    string replaceResourceName = battleActor.ReplaceResourceName( id, string.Empty );
                    actionEffectHandle = battleActor.CreateActionEffect( replaceResourceName, battleActor.AbilityId, Vector3.zero, gameObj );
                }
            }
        }

        protected override void OnExit( ClipParameter clipParameter )
        {
            // エフェクトのループをオフ
            if( actionEffectHandle.effectHandle != null )
            {
                Effect.Api.SetEffectLoopOff( actionEffectHandle.effectHandle );
            }
            // A sound handle of 0 is treated as no sound to stop.
            if( actionEffectHandle.soundHandle != 0 )
            {
                Sound.Api.StopSound( actionEffectHandle.soundHandle, 500 );
            }
        }
    }
}
