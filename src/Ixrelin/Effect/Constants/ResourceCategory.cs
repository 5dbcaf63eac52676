namespace Ixrelin.Effect.Constants
{
    /// <summary>
    /// Where an effect pack comes from: the resident pack, or a character's own pack.
    /// </summary>
    public enum ResourceCategory
    {
        Resident,
        Chr,
    }
}
