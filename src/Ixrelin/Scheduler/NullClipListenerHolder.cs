/*
 * Null-object listener holder: one shared instance hands out a motion listener that declares no
 * members of its own.
 */
namespace Ixrelin.Scheduler
{
	class NullClipListenerHolder : IClipListenerHolder
	{
		public static IClipListenerHolder Instance = new NullClipListenerHolder();
		private readonly ICutMotionListener _cutMotionListener = new NullCutMotionListener();
		public ICutMotionListener MotionListener { get { return _cutMotionListener; } }
		private class NullCutMotionListener : ICutMotionListener
		{
		}
	}
}
