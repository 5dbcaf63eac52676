using UnityEngine;

namespace Ixrelin.Effect
{
    /// <summary>
    /// A vector scaled by a curve over the elapsed rate. The curve starts flat at 1 over 0..1, so
    /// GetValue3 returns the vector's xyz until the curve is edited.
    /// </summary>
    [System.Serializable]
    public class VfxVectorAnimationCurve
    {
        public Vector4 m_Vector;
        public AnimationCurve m_Curve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);

        public VfxVectorAnimationCurve(Vector4 vector)
        {
            m_Vector = vector;
        }

        public Vector3 GetValue3(float rate)
        {
            float value = m_Curve.Evaluate(rate);
            return new Vector3(m_Vector.x * value, m_Vector.y * value, m_Vector.z * value);
        }
    }
}
