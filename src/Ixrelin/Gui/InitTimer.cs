/*
 * Measures real time since Start and reports when more than 0.05 seconds have passed, logging the
 * elapsed milliseconds on a TTY. IsStep never resets the mark, so once true it stays true until
 * Start is called again.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class InitTimer
    {
        private const float STEP_TIME = 0.05f;
        private float m_fNow;

        #region Public
        public InitTimer()
        {
        }

        public void Start()
        {
            m_fNow = Time.realtimeSinceStartup;
        }

        public bool IsStep(string str = "")
        {
            float fTime = Time.realtimeSinceStartup;
            float fDif = fTime - m_fNow;

            if (STEP_TIME < fDif)
            {
                // For example, 0.0723 s logs as "72.3 ms"; when not on a TTY an empty string is
                // logged.
                Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("Next Step: {0:0.###} ms  str: {1}", fDif * 1000, str) : "");
                return true;
            }

            return false;
        }
        #endregion
    }
}
