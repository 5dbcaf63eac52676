/*
 * Abstract base that holds one camera pose (eye position, aim point, field of view, roll) and a
 * finished flag; subclasses compute the pose in Update and callers read it back through plain
 * get/set properties.
 */
using UnityEngine;
using Ixrelin.App;
using Ixrelin.DataSheet;

namespace Ixrelin.Battle
{
    public abstract class BattleCameraBase
    {
        Vector3 m_eye;
        Vector3 m_aim;
        /// <summary>
        /// Starts at 53, so a subclass that never sets Fov still reports 53 rather than zero.
        /// </summary>
        float m_fov = 53;
        float m_roll;

        /// <summary>
        /// Once true, BattleCameraAction.Update returns without changing the pose.
        /// </summary>
        bool m_end;

        public Vector3 Eye
        {
            get { return m_eye; }
            set { m_eye = value; }
        }

        public Vector3 Aim
        {
            get { return m_aim; }
            set { m_aim = value; }
        }

        public float Fov
        {
            get { return m_fov; }
            set { m_fov = value; }
        }

        public float Roll
        {
            get { return m_roll; }
            set { m_roll = value; }
        }

        public bool End
        {
            get { return this.m_end; }
            set { this.m_end = value; }
        }

        public abstract void Start();
        public abstract void Update();

        /// <summary>
        /// 職業の変更通知
        /// </summary>
        /// <param name="srcActor"></param>
        /// <param name="destActor"></param>
        public virtual void OnJobChange(BattleActor srcActor, BattleActor destActor)
        {
        }
    }
}
