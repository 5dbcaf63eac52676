/*
 * Wraps a scene GameObject's Character as a menu actor driven by TalkActorFsm. Update advances the
 * state machine, and Resume hands control to the Animator and sends the Idle trigger.
 * SetCutAnimationActive switches playback between the legacy Animation component and the Animator.
 * The PlayAction methods pass a motion name to the matching trigger.
 */
namespace Ixrelin.Cinema
{
    using System;
    using UnityEngine;
    using App;

    /// <summary>シネマアクター</summary>
    public class MenuActor : IDisposable, IBaseActor
    {
        private string name;
        private GameObject instance;
        private Character character;

        TalkActorFsm fsm;

        /// <summary>シネマアクター</summary>
        public MenuActor(string name_, GameObject instance_)
        {
            name = name_;
            instance = instance_;
            // The Character component is needed by Resume, SetCutAnimationActive and the state
            // machine.
            character = instance.GetComponent<Character>();
            fsm = new TalkActorFsm(character);
        }

        #region IBaseActor members

        public void Dispose()
        {}

        /// <summary>キャラクターを返す</summary>
        /// <returns>キャラクター</returns>
        public Character GetCharacter()
        {
            return character;
        }

        public void Update(int threadIndex)
        {
            fsm.Update();
        }

        public void UpdateEnd(int threadIndex)
        {}

        public void LateUpdate(int threadIndex)
        {}

        public void LateUpdateEnd(int threadIndex)
        {}

        public void Suspend()
        {}

        public void Resume()
        {
            // The Animation component must exist, since it is used without a check; the Animator
            // is optional.
            Animation anim = instance.GetComponent<Animation>();
            anim.enabled = false;
            Animator animator = instance.GetComponent<Animator>();
            if (animator)
            {
                animator.enabled = true;
            }

            // Move control is enabled and gravity is set to 0 before the Idle trigger is sent.
            character.EnableMoveControl(true);
            //重力を消す

            character.gravity = 0;

            fsm.OnTrigger(TalkActorFsm.Trigger.Idle);
        }

        public bool IsValidActor()
        {
            return true;
        }

        #endregion

        public void SetCutAnimationActive(bool active)
        {
            // Active hands playback to the Animation component and turns the Animator off.
            // Inactive first clears the character's event motion, then gives control back to the
            // Animator.
            var anim = instance.GetComponent<Animation>();
            var animator = instance.GetComponent<Animator>();
            if (active) {
                anim.enabled = true;
                if (animator) {
                    animator.enabled = false;
                }
            }
            else {
                character.ClearEventMotion();
                anim.enabled = false;
                if (animator) {
                    animator.enabled = true;
                }
            }
        }

        public void PlayAction_ToIdle(string motionName)
        {
            // Each PlayAction method forwards the motion name with its own trigger, and the result
            // of OnTrigger is not used.
            fsm.OnTrigger(TalkActorFsm.Trigger.Action_ToIdle, motionName);
        }

        public void PlayAction_Loop(string motionName)
        {
            fsm.OnTrigger(TalkActorFsm.Trigger.Action_Loop, motionName);
        }

        public void PlayAction_Smooth(string motionName)
        {
            fsm.OnTrigger(TalkActorFsm.Trigger.Action_Smooth, motionName);
        }
    }
}
