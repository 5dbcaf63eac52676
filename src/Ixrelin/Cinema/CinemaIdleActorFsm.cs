/*
 * Keeps a character looping an idle motion with a small state machine. The state starts at None,
 * and OnTrigger or SetIdle plays the idle motion and enters Idle. In Idle, each Update replays the
 * motion when it reports finished or the character's loop count has changed since the previous
 * Update. _loopCount holds the count saved at the end of each Update and is reset to 0 whenever a
 * motion starts.
 */
using UnityEngine;

namespace Ixrelin.Cinema
{
    /// <summary>シネマ待機アクターのステートマシン</summary>
    public class CinemaIdleActorFsm
    {
        #region enum/const

        /// <summary>
        /// ステート
        /// </summary>
        public enum State
        {
            None = 0,

            /// <summary>
            /// 待機中
            /// </summary>
            Idle = 1,
        };

        /// <summary>
        /// トリガー
        /// </summary>
        public enum Trigger
        {
            /// <summary>
            /// 待機
            /// </summary>
            Idle = 0,
        };

        #endregion

        #region private

        Character m_character;
        State m_state;
        int _loopCount;

        #endregion

        #region public


        public CinemaIdleActorFsm(Character character)
        {
            m_character = character;
        }

        /// <summary>現在ステート</summary>
        public State state { get { return m_state; } set { m_state = value; } }

        /// <summary>モーションが終わったか</summary>
        public bool IsPlayEnd()
        {
            // True when IsMotionPlayEnd(0) holds or the loop count differs from the value saved at
            // the end of the last Update; without a character it is false. Example: saved 2, now
            // 3, gives true.
            bool flag = false;
            if (m_character != null)
            {
                if (m_character.IsMotionPlayEnd(0))
                {
                    flag = true;
                }
                else if (m_character.GetLoopCount() != _loopCount)
                {
                    flag = true;
                }
            }
            return flag;
        }

        public void Update()
        {
            // 通常更新
            switch (m_state)
            {
                case State.Idle:
                    if (m_character != null && IsPlayEnd())
                    {
                        // Replaying restarts the idle motion and resets _loopCount to 0.
                        SetIdle();
                    }
                    break;
                default:
                    // Any state other than Idle, which at first is None, enters Idle once the
                    // current motion ends.
                    UpdateSingle();
                    break;
            }
            if (m_character != null)
            {
                // Saved after the state logic, so the next Update can detect a change in the loop
                // count.
                _loopCount = m_character.GetLoopCount();
            }
        }

        public bool OnTrigger(Trigger trigger)
        {
            return OnTrigger(trigger, (int[])null, (string[])null);
        }
        public bool OnTrigger(Trigger trigger, string args)
        {
            // A single string becomes a one-element array, and the overloads without ints pass
            // null.
            string[] strargs = new string[1];
            strargs[0] = args;
            return OnTrigger(trigger, (int[])null, strargs);
        }
        public bool OnTrigger(Trigger trigger, int[] argi)
        {
            return OnTrigger(trigger, argi, (string[])null);
        }
        public bool OnTrigger(Trigger trigger, string[] args)
        {
            return OnTrigger(trigger, (int[])null, args);
        }
        public bool OnTrigger(Trigger trigger, int[] argi, string[] args)
        {
            State oldstate = m_state;

            switch (trigger)
            {
                case Trigger.Idle:
                    {
                        if (m_state != State.Idle)
                        {
                            SetIdle();
                        }
                        break;
                    }
            }

            // True only if the state changed, for example from None to Idle; an Idle trigger while
            // already in Idle returns false.
            return !(oldstate == m_state);
        }

        #endregion

        void UpdateSingle()
        {
            if (m_character != null)
            {
                if (m_character.IsMotionPlayEnd(0))
                {
                    SetIdle();
                }
            }
        }

        internal void SetIdle()
        {
            string name = "z_idle1";

            PlayMotion(name);
            // The state becomes Idle even when there is no character to play the motion.
            m_state = State.Idle;
        }

        void PlayMotion(string name)
        {
            if (m_character)
            {
                // Reset to 0 as the new motion starts; Update overwrites it with the character's
                // count at its end.
                _loopCount = 0;
                m_character.PlayMotion(name);
            }
        }
    }
}
