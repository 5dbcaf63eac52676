namespace Ixrelin.Effect
{
    /// <summary>
    /// How an effect weakens with its distance from the effect camera (see
    /// Util.CalcDistancePower).
    /// </summary>
    [System.Serializable]
    public class DistancePower
    {
        public float m_Near = 0.0f;     // ここまでは100%
        public float m_Far = 100.0f;    // ここから先は0%
    }
}
