namespace Ixrelin.Effect
{
    /// <summary>
    /// Marks the value range of an AnimationCurve field for the inspector.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class AnimationCurveRangeAttribute : System.Attribute
    {
        public readonly float min;
        public readonly float max;

        public AnimationCurveRangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
