/*
 * Holds the class name and method name of one script entry to run.
 */
namespace Ixrelin.Cinema
{
    public class ScriptInfo
    {
        public string className;

        public string methodName;
    }
}
