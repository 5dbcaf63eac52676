/*
 * Pairs a multiplier with a Unity curve. Evaluate returns scale times the curve's value at x.
 */
using UnityEngine;

namespace Ixrelin.Effect
{
    [System.Serializable]
    public class ScaledAnimationCurve
    {
        [SerializeField]
        private float scale;
        [SerializeField]
        private AnimationCurve curve;

        public ScaledAnimationCurve()
        {
            scale = 0.0f;
            // The default curve is flat at 1 across 0..1, so Evaluate returns scale alone until
            // the curve is edited. With the default scale of 0 the result is 0.
            curve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
        }

        public ScaledAnimationCurve(float scale)
        {
            this.scale = scale;
            this.curve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
        }

        public float Evaluate(float x)
        {
            return scale * curve.Evaluate(x);
        }
    }
}
