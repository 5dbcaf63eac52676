namespace Ixrelin.Effect
{
    /// <summary>
    /// Draws a separator line above the field in the inspector.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SeparatorAttribute : System.Attribute
    {
    }
}
