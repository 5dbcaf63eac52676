namespace Ixrelin.Effect.Constants
{
    /// <summary>
    /// A set of effect layers: bit n stands for the EffectLayer whose value is n.
    /// </summary>
    [System.Flags]
    public enum EffectLayerMask
    {
    }
}
