namespace Ixrelin.Effect.Constants
{
    /// <summary>
    /// The layer an effect belongs to. Each layer has its own root object in EffectManager, so a
    /// whole layer can be hidden or destroyed at once. The value is also the bit index in
    /// EffectLayerMask.
    /// </summary>
    public enum EffectLayer
    {
        Default,
        Field,
        Battle,
        Talk,
        Cinema,
        Menu,
    }
}
