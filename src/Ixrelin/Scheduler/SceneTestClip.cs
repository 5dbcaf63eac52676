/*
 * Declares two public fields, radius and elementName, and overrides no callbacks.
 */
namespace Ixrelin.Scheduler
{
	public class SceneTestClip : ResizableClip
	{
		public float radius;

		public string elementName;
	}
}
