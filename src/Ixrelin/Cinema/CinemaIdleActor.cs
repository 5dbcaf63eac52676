/*
 * Wraps a scene GameObject's Character as an actor that keeps playing an idle motion through
 * CinemaIdleActorFsm. Update advances the state machine each frame. Resume either freezes the
 * object or restores movement and restarts idle, and the other actor callbacks do nothing.
 */
namespace Ixrelin.Cinema
{
    using System;
    using UnityEngine;
    using App;

    /// <summary>シネマ待機アクター</summary>
    public class CinemaIdleActor : IDisposable, App.IBaseActor
    {
        private string name;
        private GameObject instance;
        private Character chara;
        private CinemaIdleActorFsm fsm;

        /// <summary>シネマ待機アクター</summary>
        public CinemaIdleActor(string name_, GameObject instance_)
        {
            name = name_;
            instance = instance_;
            // The Character component must exist; the state machine holds it for every motion
            // call.
            chara = instance_.GetComponent<Character>();
            fsm = new CinemaIdleActorFsm(chara);
        }

        /// <summary>キャラクター</summary>
        public Character Chara { get { return chara; } }

        public CinemaIdleActorFsm.State GetFsmState()
        {
            return fsm.state;
        }

        #region IBaseActor members

        public void Dispose()
        {}

        public void OnPlayMotion(string motion)
        {
            // Sends the Idle trigger, which plays the idle motion only when the state machine is
            // not already in Idle.
            fsm.OnTrigger(CinemaIdleActorFsm.Trigger.Idle, motion);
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
            // When chara.bindObject is set, both the Animator and the Character are disabled.
            // Otherwise the Animator and move control are enabled, gravity is set to 0 and idle
            // starts.
            if (chara.bindObject) {
                Animator anim = instance.GetComponent<Animator>();
                anim.enabled = false;
                chara.enabled = false;
            } else {
                Animator anim = instance.GetComponent<Animator>();
                anim.enabled = true;

                chara.EnableMoveControl(true);

                //重力を消す
				chara.gravity = 0;

				fsm.OnTrigger(CinemaIdleActorFsm.Trigger.Idle);
            }
        }

        public bool IsValidActor()
        {
            return true;
        }

        #endregion

        internal void SetIdle()
        {
            fsm.SetIdle();
        }
    }
}
