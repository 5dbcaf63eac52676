/*
 * Clip with a stored end frame that is clamped on enable so it never comes before the start frame.
 */
namespace Ixrelin.Scheduler
{
	public abstract class ResizableClip : ClipBase
	{
		public int endFrame;
		protected new void OnEnable()
		{
			base.OnEnable();
			if(endFrame < frame)
			{
				endFrame = frame;
			}
		}
		public override int EndFrame { get { return endFrame; } set { endFrame = value; } }
	}
}
