/*
 * Moves a value from a start integer to an end integer by a fixed float step on each Step call.
 * Set configures the count, Step advances it and clamps at the end, and Skip jumps straight to the
 * end.
 */
using UnityEngine;

//====================================
// ゲージ処理（ツール）
//====================================

namespace Ixrelin.Gui
{
    public class ValueCountAnimation
    {
        private int m_iBegin = 0;
        private int m_iEnd = 0;
        private float m_fStep = 0.0f;
        private float m_fValue = 0.0f;

        private bool m_bIsFinish = false;

        //------------------------------------
        // GetSet
        //------------------------------------
        public ValueCountAnimation() { }
        public int Begin { get { return m_iBegin; } }
        public int End { get { return m_iEnd; } }
        /// <summary>
        /// Truncates toward zero, so 2.5 reads as 2 and -2.5 reads as -2.
        /// </summary>
        public int Value { get { return (int)m_fValue; } }
        public bool IsFinish { get { return m_bIsFinish; } }

        //------------------------------------
        // ゲージの値のセット
        //------------------------------------
        public void Set(int iBegin, int iEnd, float fStep = 1.0f)
        {
            m_iBegin = iBegin;
            m_iEnd = iEnd;
            m_fStep = fStep;

            if (m_iEnd < m_iBegin)
            {
                // Counting down flips the step's sign, so Set(10, 4, 2) steps by -2.
                m_fStep *= -1.0f;
            }

            // When begin equals end, the count is finished at once.
            m_bIsFinish = (iBegin == iEnd);
            m_fValue = iBegin;
        }

        //------------------------------------
        // ゲージを増減する
        //------------------------------------
        public void Step()
        {
            if (IsFinish) { return; }
            // For example, Set(0, 5, 2) gives 2, then 4, then 6, which is clamped to 5 and
            // finishes after three steps.
            m_fValue += m_fStep;
            if (0.0f < m_fStep)
            {
                if (m_iEnd < m_fValue)
                {
                    m_fValue = m_iEnd;
                }
            }
            else
            {
                if (m_fValue < m_iEnd)
                {
                    m_fValue = m_iEnd;
                }
            }
            // Exact float equality is reliable here because the clamp assigns m_iEnd directly.
            if (m_fValue == m_iEnd)
            {
                m_bIsFinish = true;
            }
        }

        //------------------------------------
        // Value を指定した End値にする
        //------------------------------------
        public void Skip()
        {
            // The following Step sets the finish flag because the value already equals the end. If
            // the count was already finished, Step returns and the value stays at the end.
            m_fValue = m_iEnd;
            Step();
        }
    }
}
