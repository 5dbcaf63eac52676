/*
 * Debug setting that passes a check through or forces it true or false.
 */
namespace Ixrelin.Lobi
{
    public enum DebugLobiSupport
    {
        through = 0,
        forceTrue,
        forceFalse,
    };
}
