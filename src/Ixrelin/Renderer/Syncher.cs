/*
 * Throttles the frame rate by sleeping the main thread, once per frame, until interval × 166834
 * DateTime ticks have passed since the previous stamp. LateUpdate arms a flag, and the next
 * FixedUpdate or Update call waits, restamps and clears it. The wait is skipped while interval
 * does not exceed QualitySettings.vSyncCount.
 */
using UnityEngine;
using System;
using System.Threading;

namespace Ixrelin.Renderer {
  public class Syncher : MonoBehaviour {
    private int interval = 1;

    private long tick = 0;

    bool endOfFrame = false;

    void FixedUpdate() {
      if (endOfFrame) {
        if (interval > QualitySettings.vSyncCount) {
          while (true) {
            long tickt = DateTime.Now.Ticks;
            // A stamp later than now is pulled back to now, so the wait can never exceed one full
            // interval.
            tick = tick > tickt ? tickt : tick;
            long delta = tick + 166834L * interval - tickt;
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds; sleeping at least 1 ms
            // stops a short remainder from spinning.
            if (delta > 0) Thread.Sleep(Mathf.Max(1, (int)(delta / 10000)));
            else break;
          }
        }

        tick = DateTime.Now.Ticks;

        endOfFrame = false;
      }
    }
    
    void Update() {
      FixedUpdate();
    }

    void LateUpdate() {
      endOfFrame = true;
    }

    public void SetInterval(int interval) {
      this.interval = interval;
    }
  }
}
